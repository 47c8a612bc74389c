/*
 * Loads content.xml from the streaming assets and turns its sections into objects the scenes read:
 * a logo label, the calc view texts and sliders, the active pump items, and the calc base and
 * privacy statement texts. One shared instance is created on first access of Instance, which first
 * sets the root node name and version used by the base parser. loadAndParseDocAsync runs as a
 * coroutine: it downloads the file, sets doc and rootNode, runs parseNodes, picks the display
 * language and only then calls the ready callback. A second singleton does the same for labels.xml
 * and takes its starting language from the content parser.
 */
using Eco.XML;
using ZenmeTra.Logging;
using ZenmeTra.XML;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Eco {
    namespace XML
    {
        public class EcoContentXMLParser : AbstractXMLParser {
            public CalcViewContent CalcView
            {
                get
                {
                    return calcView;
                }
            }

            public List<EcoItemElement> ItemList
            {
                get
                {
                    return itemList;
                }
            }

            public Dictionary<string, EcoLabel> CalcBaseContent
            {
                get
                {
                    return calcBaseContent;
                }
            }

            public Dictionary<string, EcoLabel> PrivacyStatementContent
            {
                get
                {
                    return privacyStatementContent;
                }
            }

            /// <summary>
            /// Starts as de_DE and is replaced once the content file is loaded; the label parser
            /// copies it when it is constructed, so it can pick up this default before loading
            /// finishes.
            /// </summary>
            private string currentLanguage = DEFAULT_LANGUAGE;
            private CalcViewContent calcView;
            private List<EcoItemElement> itemList = new List<EcoItemElement>();
            private Dictionary<string, EcoLabel> calcBaseContent = new Dictionary<string, EcoLabel>();
            private Dictionary<string, EcoLabel> privacyStatementContent = new Dictionary<string, EcoLabel>();

            private EcoLabel logoLink;

            private static EcoContentXMLParser instance;

            public static EcoContentXMLParser Instance
            {
                get {
                    // ROOT_NODE and VERSION are set before the constructor runs, so the base
                    // parser and every XPath query built from ROOT_NODE see these values.
                    if (instance == null)
                    {
                        ROOT_NODE = "SevenTouch4U";
                        VERSION = "1.0.0";

                        instance = new EcoContentXMLParser(Application.streamingAssetsPath + "/content.xml");
                    }
                    return instance;
                }
            }
            public string CurrentLanguage
            {
                get
                {
                    return currentLanguage;
                }
                set
                {
                    currentLanguage = value;
                }
            }

            public EcoLabel LogoLink
            {
                get
                {
                    return logoLink;
                }
            }

            private const string DEFAULT_LANGUAGE = "de_DE";

            public EcoContentXMLParser(string filename) : base(filename) {}

            /// <summary>
            /// Each step reads rootNode, so doc and rootNode must be set first, as
            /// loadAndParseDocAsync does; results are added to the collections kept on the
            /// instance, so one run per instance is expected.
            /// </summary>
            public override void parseNodes() {
                parseLogo();
                parseCalcView();
                parseItemElements();
                parseCalcBaseContent();
                parseDataPrivacyContent();
            }

            public System.Collections.IEnumerator loadAndParseDocAsync(Action ready)
            {
                // WWW lets the coroutine read streaming assets even where they are not plain
                // files, such as inside an Android package; control returns to Unity until the
                // download ends.
                WWW data = new WWW(Application.streamingAssetsPath + "/content.xml");

                yield return data;

                doc = new XmlDocument();
                // With no resolver, loading does not fetch DTDs or external entities referenced in
                // the XML.
                doc.XmlResolver = null;
                doc.LoadXml(data.text);
                data.Dispose();

                rootNode = doc.DocumentElement.SelectSingleNode("/" + ROOT_NODE);
                parseNodes();

                // A missing forcedLanguage attribute gives null through the null-conditional
                // operator, and the check below treats that like an empty value.
                currentLanguage = rootNode.SelectSingleNode("/" + ROOT_NODE + "/languages").Attributes["forcedLanguage"]?.Value;
                
                // Only de_DE, fr_FR and en_GB are kept as forced; anything else falls back to the
                // device language, so forcedLanguage it_IT gives fr_FR on a French system and
                // en_GB on a Spanish one.
                if (currentLanguage == null || currentLanguage.Equals("") ||
                    !(currentLanguage.Equals(DEFAULT_LANGUAGE) || CurrentLanguage.Equals("fr_FR") || CurrentLanguage.Equals("en_GB")))
                {
                    if (Application.systemLanguage == SystemLanguage.German)
                    {
                        currentLanguage = DEFAULT_LANGUAGE;
                    }
                    else if (Application.systemLanguage == SystemLanguage.French)
                    {
                        currentLanguage = "fr_FR";
                    }
                    else
                    {
                        currentLanguage = "en_GB";
                    }
                }
                // Called only after parsing and the language choice, so the callback can read
                // ItemList and CurrentLanguage straight away.
                ready();
            }

            /// <summary>
            /// Synchronous alternative that reads the file from disk and sets doc and rootNode
            /// without parsing; it logs and returns false if the file is absent, and callers still
            /// need parseNodes afterwards.
            /// </summary>
            public bool loadDoc()
            {
                if (!File.Exists(xmlFilename))
                {
                    ApplicationLogger.Instance.error("EcoContentXMLParser - XML missing: " + xmlFilename);
                    return false;
                }
                Debug.LogError("EcoContentXMLParser");
                reader = XmlReader.Create(xmlFilename);
                doc = new XmlDocument();
                doc.Load(reader);

                rootNode = doc.DocumentElement.SelectSingleNode("/" + ROOT_NODE);

                reader.Close();

                return true;
            }

            private void parseLogo()
            {
                // The logo element is looked up as a child of the root node.
                logoLink = new EcoLabel(rootNode.SelectSingleNode("logo"));
            }

            private void parseCalcView()
            {
                Dictionary<string, EcoLabel> infos = new Dictionary<string, EcoLabel>();
                List<EcoSliderValues> sliderValues = new List<EcoSliderValues>();

                XmlNode calcViewNode = rootNode.SelectSingleNode("/" + ROOT_NODE + "/calc_view");
                infos["title"] = new EcoLabel(calcViewNode.SelectSingleNode("title"));
                infos["subtitle"] = new EcoLabel(calcViewNode.SelectSingleNode("subtitle"));
                infos["info"] = new EcoLabel(calcViewNode.SelectSingleNode("info"));

                // Each child of setup is one slider, and its order here becomes the order of
                // CalcView.Sliders.
                XmlNodeList sliderNodeList = rootNode.SelectSingleNode("/" + ROOT_NODE + "/calc_view/setup").ChildNodes;
                for (int i = 0; i < sliderNodeList.Count; i++)
                {
                    float[] customSteps = null;
                    // Convert.ToBoolean accepts true or false in any letter case; when customSteps
                    // is true, each child node of the slider supplies one snap step from its value
                    // attribute, otherwise the array stays null.
                    if (Convert.ToBoolean(sliderNodeList[i].Attributes["customSteps"].Value))
                    {
                        customSteps = new float[sliderNodeList[i].ChildNodes.Count];
                        for (int j = 0; j < sliderNodeList[i].ChildNodes.Count; j++)
                        {
                            // The invariant culture makes 2.5 read as two and a half whatever the
                            // device locale is.
                            customSteps[j] = float.Parse(sliderNodeList[i].ChildNodes[j].Attributes["value"].Value
                                , System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                        }
                    }
                    // Each slider node needs the id, min, max, wholeStep, value and customSteps
                    // attributes.
                    sliderValues.Add(new EcoSliderValues(sliderNodeList[i].Attributes["id"].Value,
                        float.Parse(sliderNodeList[i].Attributes["min"].Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                        float.Parse(sliderNodeList[i].Attributes["max"].Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                        Convert.ToBoolean(sliderNodeList[i].Attributes["wholeStep"].Value),
                        float.Parse(sliderNodeList[i].Attributes["value"].Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                        Convert.ToBoolean(sliderNodeList[i].Attributes["customSteps"].Value),
                        customSteps));
                }
                calcView = new CalcViewContent(infos, sliderValues);
            }
            private void parseItemElements()
            {
                XmlNodeList nodes = rootNode.SelectNodes("/" + ROOT_NODE + "/items/pump");
                for (int i = 0; i < nodes.Count; i++)
                {
                    // Pumps with isActive false are skipped entirely, so ItemList holds only
                    // active pumps, in document order.
                    if (Convert.ToBoolean(nodes[i].Attributes["isActive"].Value))
                    {
                        XmlNodeList tech_dataNodes = nodes[i].SelectSingleNode("tech_data").ChildNodes;
                        Dictionary<string, EcoLabel> tech_data = new Dictionary<string, EcoLabel>();
                        for (int j = 0; j < tech_dataNodes.Count; j++)
                        {
                            // Keys are the child element names, and Add throws if two children
                            // share a name.
                            tech_data.Add(tech_dataNodes[j].Name, new EcoLabel(tech_dataNodes[j]));
                        }

                        XmlNodeList materialsNodes = nodes[i].SelectSingleNode("materials").ChildNodes;
                        Dictionary<string, EcoLabel> materials = new Dictionary<string, EcoLabel>();
                        for (int j = 0; j < materialsNodes.Count; j++)
                        {
                            materials.Add(materialsNodes[j].Name, new EcoLabel(materialsNodes[j]));
                        }
                        // displayImg must parse as an integer and isStartItem as true or false;
                        // link, subtitle, info and email_info are looked up as children of the
                        // pump node.
                        itemList.Add(new EcoItemElement(nodes[i].Attributes["id"].Value, int.Parse(nodes[i].Attributes["displayImg"].Value), Boolean.Parse(nodes[i].Attributes["isStartItem"].Value),
                            new EcoLabel(nodes[i].SelectSingleNode("link")), new EcoLabel(nodes[i].SelectSingleNode("subtitle")), new EcoLabel(nodes[i].SelectSingleNode("info")), new EcoLabel(nodes[i].SelectSingleNode("email_info")),
                            tech_data, materials));
                    }
                }
            }

            private void parseCalcBaseContent()
            {
                // The title and info under calc_base_view become the two entries, and the privacy
                // statement below follows the same shape.
                XmlNode calcBaseViewNode = rootNode.SelectSingleNode("/" + ROOT_NODE + "/calc_base_view");
                calcBaseContent.Add("title", new EcoLabel(calcBaseViewNode.SelectSingleNode("title")));
                calcBaseContent.Add("info", new EcoLabel(calcBaseViewNode.SelectSingleNode("info")));
            }

            private void parseDataPrivacyContent()
            {
                XmlNode privacyStatementViewNode = rootNode.SelectSingleNode("/" + ROOT_NODE + "/privacy_statement_view");

                privacyStatementContent.Add("title", new EcoLabel(privacyStatementViewNode.SelectSingleNode("title")));
                privacyStatementContent.Add("info", new EcoLabel(privacyStatementViewNode.SelectSingleNode("info")));
            }
        }

        public class EcoLabelXMLParser : ZenmeTra.XML.Label.LabelXMLParser
        {
            private static EcoLabelXMLParser instance;
            public static EcoLabelXMLParser Instance
            {
                get
                {
                    if (instance == null)
                    {
                        instance = new EcoLabelXMLParser(Application.streamingAssetsPath + "/labels.xml");
                    }
                    return instance;
                }
            }
            /// <summary>
            /// Reading EcoContentXMLParser.Instance here creates the content singleton if needed;
            /// the language copied is whatever that parser holds now, which is still the default
            /// until content loading finishes.
            /// </summary>
            public EcoLabelXMLParser(string filename) : base(filename)
            {
                CurrentLanguage = EcoContentXMLParser.Instance.CurrentLanguage;
                xmlFilename = filename;
            }

            public System.Collections.IEnumerator loadAndParseDocAsync(Action ready)
            {
                WWW data = new WWW(Application.streamingAssetsPath + "/labels.xml");
                Debug.Log("[EcoLabelXMLParser] loadDoc " + data.url);

                yield return data;

                doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(data.text);
                data.Dispose();

                rootNode = doc.DocumentElement.SelectSingleNode("/" + ROOT_NODE);
                // Unlike the content parser, this one picks no language and keeps the one copied
                // in the constructor.
                this.parseNodes();

                ready();
            }
        }
    }
}
