/*
 * Drives the loading scene by starting coroutine loads of the content and label files and, once
 * the content is in, the three tables and the image of every pump item. Update polls the ready
 * flags each frame and loads the main scene as soon as everything is present.
 */
using Eco.XML;
using ZenmeTra.Logging;
using ZenmeTra.XML;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EcoLoadingSceneController : MonoBehaviour
{
    [SerializeField]
    private string mainSceneName = null;
    private bool labelsReady, contentReady;

    // Start is called before the first frame update
    void Start()
    {
        Screen.fullScreen = false;
        getXMLContent();
    }

    // Update is called once per frame
    [SuppressMessage("Style", "IDE0016:Objektinitialisierung verwenden", Justification = "<Ausstehend>")]
    void Update()
    {
        if(labelsReady && contentReady && allItemsReady())
        {
            // The label parser copied the language when it was created, before the content file
            // had set it, so it is brought in line here before the main scene reads any labels.
            if (!EcoLabelXMLParser.Instance.CurrentLanguage.Equals(EcoContentXMLParser.Instance.CurrentLanguage))
            {
                EcoLabelXMLParser.Instance.CurrentLanguage = EcoContentXMLParser.Instance.CurrentLanguage;
            }
            SceneManager.LoadScene(mainSceneName);
        }
    }

    private void getXMLContent()
    {
        StartCoroutine(EcoContentXMLParser.Instance.loadAndParseDocAsync(finishedContentXMLLoad));
        StartCoroutine(EcoLabelXMLParser.Instance.loadAndParseDocAsync(setLabelsReady));
    }

    private void finishedContentXMLLoad()
    {
        contentReady = true;
        // Runs from the content parser's callback, so ItemList is already filled; the four loads
        // per item run in parallel and report only through the fields that allItemsReady checks.
        foreach (EcoItemElement itemEl in EcoContentXMLParser.Instance.ItemList)
        {
            StartCoroutine(itemEl.GeneralInfoTBL.loadAndParseTBLAsync());
            StartCoroutine(itemEl.ComparePumpsTBL.loadAndParseTBLAsync());
            StartCoroutine(itemEl.PowerAttributesTBL.loadAndParseTBLAsync());
            StartCoroutine(itemEl.loadImg());
        }
    }

    private void setLabelsReady()
    {
        labelsReady = true;
    }

    private bool allItemsReady()
    {
        if (contentReady)
        {
            foreach (EcoItemElement itemEl in EcoContentXMLParser.Instance.ItemList)
            {
                if (itemEl.Img == null || itemEl.GeneralInfoTBL.List == null || itemEl.ComparePumpsTBL.List == null || itemEl.PowerAttributesTBL.List == null)
                {
                    return false;
                }
            }
        }
        return true;
    }
}
