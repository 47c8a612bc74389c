/*
 * Downloads and installs content updates for the app. checkForUpdate sends the installed version,
 * read from the locally stored download index, to the update server, and the JSON reply says
 * whether a new download index URL exists. startUpdate loads that XML index and picks the files to
 * fetch: all of them on a first install, the missing remainder when a temp folder survives, or the
 * entries that differ by path and md5 from the previous index. It downloads them one at a time
 * into a temp folder with WebClient, and each completion starts the next. When the queue is empty,
 * moveFiles copies lib files to the content folder and xml files to the system folder, keeps the
 * new index as the baseline and deletes temp. The network callbacks only set fields and flags;
 * Update reads them every frame to draw progress and to raise the finished or error UnityEvents
 * once.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Net;
using System.Net.Security;
using System.ComponentModel;
using UnityEngine.Networking;
using TMPro;
using ZenmeTra;
using ZenmeTra.Logging;

namespace Dradato.Unity.UI.Prefabs.Updater
{
    /// <summary>
    /// Only one updater may sit on a GameObject; the static Instance refers to the first one that
    /// ran Awake.
    /// </summary>
    [DisallowMultipleComponent()]
	public class InAppUpdater : MonoBehaviour
    {
        /// <summary>
        /// The request URL is built from updateRequestUrl plus the appid, version, langcode and
        /// exporter query parameters, so appId and exporter must be set in the inspector before
        /// checkForUpdate is called.
        /// </summary>
        [Header("Update Server:")] public string updateRequestUrl;
        public string appId;
        public string exporter;

        [Header("UI References:")]
        [SerializeField] protected Image totalProgressBar;
        [SerializeField] protected Image currentFileProgressBar;
        /// <summary>
        /// Width in UI units that a progress bar reaches at 100 percent; both bars are scaled
        /// against this one value.
        /// </summary>
        [SerializeField] protected float progressbarLength;

        [SerializeField] private TextMeshProUGUI totalPercentageText;
        [SerializeField] protected TextMeshProUGUI currentFilePercentageText;
        [SerializeField] protected TextMeshProUGUI downloadFileText;
        [SerializeField] protected TextMeshProUGUI finishText;
        [SerializeField] protected TextMeshProUGUI updateAvailableText;
        [SerializeField] protected Button startButton;
        [SerializeField] protected Button deleteButton;
        [SerializeField] protected Text cancelBtn;
        [SerializeField] protected UpdaterCanvasController canvasController;

        /// <summary>
        /// finishedUpdate and updateError are invoked from Update, not from the download callbacks,
        /// and each fires once per flag that the install or error path raises.
        /// </summary>
        [Header("Delegate Events:")]
        [SerializeField] protected UnityEvent finishedUpdate;
        [SerializeField] protected UnityEvent updateError;

        /// <summary>
        /// Sent as the langcode parameter, so the server's message text comes back in this
        /// language.
        /// </summary>
        [SerializeField] protected string languageCode = "de";

        private static InAppUpdater instance = null;
        /// <summary>
        /// Number of files finished in the current run; Update divides it by updateList.Count to
        /// get the total percentage.
        /// </summary>
        private int downloadCounter = 0;
        private Queue<XmlFile> downloadTextQueue = new Queue<XmlFile>();

        private string tmpPath;
        private string tmpLibPath;
        private string movingPath;
        private string appcmsPath;
        private string systemPath;
        private string downloadIndexUrl;
        /// <summary>
        /// Written by the WebClient progress handler and read by Update to draw the current-file
        /// bar.
        /// </summary>
        private double currentFilePercentage = 0;
        /// <summary>
        /// Content version taken from the stored download index; it stays "0.0.0" when no index has
        /// been installed yet, so the server sees a fresh install.
        /// </summary>
        private string currentVersion = "0.0.0";

        private XmlDocument xmlDoc;
        /// <summary>
        /// Entries of the index that is already installed, loaded by loadDownloadIndices and used
        /// as the baseline for the diff.
        /// </summary>
        private List<XmlFile> oldDlifileList;
        /// <summary>
        /// Entries of the freshly loaded remote index, compared against oldDlifileList by path and
        /// md5.
        /// </summary>
        private List<XmlFile> newDlifileList;
        /// <summary>
        /// Every file that belongs to the current run, queued or already present; moveFiles
        /// installs from this list, not from the queue.
        /// </summary>
        private List<XmlFile> updateList;
        /// <summary>
        /// Files still waiting to be downloaded; downloadNextFile takes one at a time from the
        /// front.
        /// </summary>
        private Queue<XmlFile> downloadQueue;

        /// <summary>
        /// Set when moveFiles completes; Update consumes it once to raise finishedUpdate and then
        /// clears it together with isUpdateAvailable.
        /// </summary>
        private bool isUpdateFinished = false;
        private bool isUpdateAvailable = false;
        private bool isUpdating = false;
        /// <summary>
        /// Set by any failing callback or move; downloadNextFile stops at once while it is set, and
        /// Update clears it after raising updateError.
        /// </summary>
        private bool isError = false;

        public static InAppUpdater Instance => instance;
        public bool IsUpdateAvailable => isUpdateAvailable;
        public bool IsUpdating => isUpdating;
        public string FinishText
        {
            get => finishText.text;
            set => finishText.text = value;
        }
        public string UpdateAvailableText
        {
            get => updateAvailableText.text;
            set => updateAvailableText.text = value;
        }

        protected virtual void Awake()
        {
            // The first updater to wake becomes Instance; later ones keep running but never
            // replace it.
            if (instance == null)
            {
                instance = this;
            }

            // These paths come from PathDefinitions: tmpPath receives downloads, appcmsPath
            // receives lib files and systemPath receives xml files and the download index.
            tmpPath = PathDefinitions.pathDataRW() + PathDefinitions.PATH_TEMP;
            tmpLibPath = PathDefinitions.pathDataRW() + PathDefinitions.PATH_TEMP + "lib/";
            movingPath = PathDefinitions.pathDataRW();
            appcmsPath = PathDefinitions.pathAppCMS();
            systemPath = PathDefinitions.pathSystem();

            // The start button stays disabled until a check reports an available update.
            startButton.interactable = false;
        }

        protected virtual void Start()
        {
            // The collections are created here rather than at declaration, so Update and the
            // update methods must not run before Start.
            xmlDoc = new XmlDocument();
            updateList = new List<XmlFile>();
            downloadQueue = new Queue<XmlFile>();
            oldDlifileList = new List<XmlFile>();
            newDlifileList = new List<XmlFile>();
            finishText.text = "";

            // Reads currentVersion from the installed index so the headline below can show it.
            saveVersion();

            if (!Directory.Exists(systemPath))
            {
                // Creates the directory part of systemPath, as resolved by FileInfo, so later
                // index copies have a target.
                Directory.CreateDirectory(new FileInfo(systemPath).DirectoryName);
            }

            if (downloadQueue == null || downloadQueue.Count == 0)
            {
                downloadFileText.text = "";
            }
            if (canvasController != null)
            {
                canvasController.HeadlineAppendix = " - <b>Content:</b> " + currentVersion;
            }

            if (!isUpdateAvailable)
            {
                updateAvailableText.text = "";
            }
        }

        protected virtual void OnEnable()
        {
        }

        void Update()
        {
            if (finishText != null)
            {
                // "Downloading..." shows only while more than one file is still queued; once the
                // last file has been taken from the queue, an active run shows "Installing..."
                // instead.
                if (downloadQueue.Count > 1)
                {
                    finishText.text = "Downloading...";
                    if (cancelBtn != null)
                    {
                        cancelBtn.text = "Cancel";
                    }
                }
                else if (!isUpdateFinished && isUpdating)
                {
                    finishText.text = "Installing...";
                }
                else if (isUpdateFinished)
                {
                    finishText.text = "Download completed.";
                    if (cancelBtn != null)
                    {
                        cancelBtn.text = "OK";
                    }
                }
            }

            // Finishing takes precedence over error and progress: the event fires once, the delete
            // button is re-enabled, and the flags are cleared so the event does not repeat on the
            // next frame.
            if (isUpdateFinished)
            {
                finishedUpdate.Invoke();
                deleteButton.interactable = true;
                isUpdateFinished = false;
                isUpdateAvailable = false;
                return;
            }

            if (isError)
            {
                updateError.Invoke();
                isError = false;
                return;
            }

            if (totalPercentageText != null)
            {
                // Files per percent, so the counter converts to a percentage: with 40 files,
                // progressPart is 0.4 and 10 finished files give Ceiling(10 / 0.4) = 25%.
                float progressPart = updateList.Count / 100f;
                int percentage = (int)(Math.Ceiling(downloadCounter / progressPart));

                if (percentage < 0)
                {
                    percentage = 0;
                }
                else if (percentage > 100)
                {
                    percentage = 100;
                }

                totalPercentageText.text = percentage + "%";

                // Converts percent to bar width: with progressbarLength 300, each percent is 3
                // units, so 25% sets a width of 75.
                float progressPartTotal = progressbarLength / 100f;
                int progressbarSize = (int)(percentage * progressPartTotal);

                totalProgressBar.rectTransform.sizeDelta = new Vector2(progressbarSize, totalProgressBar.rectTransform.sizeDelta.y);
            }

            if (currentFilePercentageText != null)
            {
                // Unlike the total, this value is shown without clamping, as the raw
                // ProgressPercentage of the latest progress event.
                currentFilePercentageText.text = currentFilePercentage + "%";

                float progressPart = progressbarLength / 100;
                int progressbarSize = (int)(currentFilePercentage * progressPart);

                if (currentFileProgressBar != null)
                {
                    currentFileProgressBar.rectTransform.sizeDelta = new Vector2(progressbarSize, currentFileProgressBar.rectTransform.sizeDelta.y);
                }
            }
        }

        public void checkForUpdate()
        {
            checkForUpdate(null);
        }
        /// <summary>
        /// Starts the check as a coroutine; callBack runs after the request finishes, whether it
        /// succeeded or failed.
        /// </summary>
        public void checkForUpdate(System.Action callBack = null)
        {
            StartCoroutine(checkForUpdateCoroutine(callBack));
        }

        private IEnumerator checkForUpdateCoroutine(System.Action callBack = null)
        {
            // Re-reads the installed version first, because an install or deleteContent may have
            // changed it since Start.
            saveVersion();
            string requestUrl = updateRequestUrl + "?appid=" + appId + "&version=" + currentVersion + "&langcode=" + languageCode + "&exporter=" + exporter;

            ApplicationLogger.Instance.info("InAppUpdater - jsonURL: " + requestUrl);

            WWW www = new WWW(requestUrl);
            yield return www;

            // On a request error the previous isUpdateAvailable value is kept, and only the error
            // flag is raised for Update to report.
            if (www.error == null)
            {
                isUpdateAvailable = ProcessJson(www.text);
            }
            else
            {
                ApplicationLogger.Instance.error("InAppUpdater - request error: " + www.error);
                isError = true;
            }

            // The button follows the result, so startUpdate can only be triggered from the UI
            // after a positive check.
            startButton.interactable = isUpdateAvailable;
            triggerCallback(callBack);
        }

        private bool ProcessJson(string jsonString)
        {
            // The reply holds a message shown to the user and the URL of the download index; an
            // update counts as available when that URL is non-null.
            RequestJson jsonResult = JsonUtility.FromJson<RequestJson>(jsonString);
            string msg = jsonResult.msg;
            downloadIndexUrl = jsonResult.url;

             Debug.Log(msg);
             Debug.Log(downloadIndexUrl);

            updateAvailableText.text = msg;

            return downloadIndexUrl != null;
        }

        /// <summary>
        /// Does nothing unless the last check found an update. It branches on the state on disk: no
        /// content folder means a full install of every index entry; a content folder without temp
        /// means a diff against the installed index; an existing temp folder means an interrupted
        /// run is resumed.
        /// </summary>
        public void startUpdate()
        {
            if (isUpdateAvailable)
            {
                startButton.interactable = false;
                deleteButton.interactable = false;
                isUpdateFinished = false;
                isUpdating = true;
                downloadCounter = 0;
                currentFilePercentage = 0;

                // Registered on the process-wide ServicePointManager, so it governs certificate
                // checks for System.Net requests made after this point, including the WebClient
                // downloads.
                ServicePointManager.ServerCertificateValidationCallback += RemoteCertificateValidationCallback;

                xmlDoc.Load(downloadIndexUrl);
                xmlDoc.PreserveWhitespace = true;

                // Each file element supplies a path child plus md5 and size attributes; a missing
                // element or attribute throws here and aborts startUpdate.
                foreach (XmlNode xnode in xmlDoc.DocumentElement.SelectNodes("/downloadindex/files/file"))
                {
                    XmlFile tmpFile = new XmlFile();
                    tmpFile.path = xnode.SelectSingleNode("path").InnerText;
                    tmpFile.md5 = xnode.Attributes["md5"].Value;
                    tmpFile.size = xnode.Attributes["size"].Value;

                    downloadQueue.Enqueue(tmpFile);
                    updateList.Add(tmpFile);

                    updateFileText(tmpFile, true);
                }

                if (!Directory.Exists(appcmsPath))
                {
                    if (!Directory.Exists(tmpPath))
                    {
                        Directory.CreateDirectory(new FileInfo(tmpPath).DirectoryName);
                    }
                    // A copy of the index stays in temp; moveFiles later copies it to the system
                    // folder as the new baseline.
                    xmlDoc.Save(tmpPath + "/downloadIndex.xml");

                    downloadNextFile();
                }
                else
                {
                    if (!Directory.Exists(tmpPath))
                    {
                        Directory.CreateDirectory(new FileInfo(tmpPath).DirectoryName);
                        xmlDoc.Save(tmpPath + "/downloadIndex.xml");

                        // detectChanges clears the queue filled above and builds a smaller one
                        // from the diff.
                        detectChanges();
                    }
                    else if (Directory.Exists(tmpPath))
                    {
                        // downloadRemainingFiles also clears and rebuilds the queue and updateList
                        // from the index saved in temp.
                        downloadRemainingFiles();
                    }
                }
            }
        }

        /// <summary>
        /// Accepts a connection when there are no policy errors. Otherwise it rejects when no
        /// certificate was presented, when the name does not match, or when a chain status is
        /// anything other than NoError, with the unknown and offline revocation statuses ignored. A
        /// chain whose only problems are those revocation statuses is therefore accepted.
        /// </summary>
        private static bool RemoteCertificateValidationCallback(object sender,
            System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain,
            System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
                return true;
            bool result = true;

            // Do not allow this client to communicate with unauthenticated servers.
            string errMsg = "The server could not be validated for the following reason(s):\r\n";

            //The server did not present a certificate
            if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable) ==
                SslPolicyErrors.RemoteCertificateNotAvailable)
            {
                errMsg += "\r\n    -The server did not present a certificate.\r\n";
                result = false;
            }
            else
            {
                //Certificate name mismatch
                if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) ==
                    SslPolicyErrors.RemoteCertificateNameMismatch)
                {
                    // Do not allow this client to communicate with unauthenticated servers.
                    errMsg += "\r\n    -The certificate name does not match the authenticated name.\r\n";
                    result = false;
                }

                //There are errors in the certificate chain
                if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) ==
                    SslPolicyErrors.RemoteCertificateChainErrors)
                {

                    foreach (var chainStatus in chain.ChainStatus)
                    {
                        if (chainStatus.Status == System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown
                            || chainStatus.Status == System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.OfflineRevocation)
                            continue;

                        if (chainStatus.Status != System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.NoError)
                        {
                            errMsg += "\r\n    -" + chainStatus.StatusInformation;
                            result = false;
                        }
                    }
                }
            }

            if (!result)
            {
                errMsg += "\r\nDo you wish to override the security check?";
            }

            return result;
        }

        /// <summary>
        /// Resumes a run: every entry of the new index that has no file in temp is queued, and all
        /// entries go into updateList, so the installer still copies the ones fetched earlier.
        /// </summary>
        private void downloadRemainingFiles()
        {
            //if there is already a downloadIndex.xml in Temp -> download missing
            if (File.Exists(tmpPath + "downloadIndex.xml"))
            {
                ApplicationLogger.Instance.info("InAppUpdater - There is already a downloadindex in temp");
                downloadQueue.Clear();
                updateList.Clear();
                loadDownloadIndices();

                for (int i = 0; i < newDlifileList.Count; i++)
                {
                    if (!File.Exists(tmpPath + newDlifileList[i].path))
                    {
                        ApplicationLogger.Instance.warning("InAppUpdater - File doesn't exist in temp -> downloadqueue " + newDlifileList[i].path);
                        downloadQueue.Enqueue(newDlifileList[i]);
                        updateFileText(newDlifileList[i], true);
                    }
                    updateList.Add(newDlifileList[i]);
                }
                // Starts progress where the last run stopped: with 40 entries and 30 missing, the
                // counter starts at 10 and the bar at 25%.
                downloadCounter = updateList.Count - downloadQueue.Count;

                ApplicationLogger.Instance.info("InAppUpdater - Amount of files: " + updateList.Count);

                downloadNextFile();
            }
            //if no  but there is already a downloadIndex.xml in System -> copy it to temp and detect changes
            else if (File.Exists(systemPath + "/downloadIndex.xml"))
            {
                ApplicationLogger.Instance.info("InAppUpdater - There is already a downloadindex in system");
                detectChanges();
            }
        }

        /// <summary>
        /// Each download's completion handler calls back into this method, so files are fetched
        /// strictly one after another. When the queue is already empty, the install starts right
        /// away.
        /// </summary>
        private void downloadNextFile()
        {
            if (!isUpdating || isError)
                return;

            if (downloadQueue.Count > 0)
            {
                XmlFile tmpData = downloadQueue.Dequeue();

                // Entries whose resolved path lands outside the temp folder are skipped, and the
                // next file is tried at once.
                if (!IsWithinFolder(tmpPath, tmpPath + "/" + tmpData.path))
                {
                    ApplicationLogger.Instance.warning("InAppUpdater - skipping file outside of temp folder: " + tmpData.path);
                    downloadNextFile();
                    return;
                }

                var webClient = new WebClient();
                // Entry paths are relative to the index location: everything up to the last slash
                // of the index URL, followed by the entry's path.
                String downloadUrl = downloadIndexUrl.Substring(0, downloadIndexUrl.LastIndexOf('/')) + "/" + tmpData.path;

                // Creates the nested folders of the entry in temp before the download writes the
                // file there.
                Directory.CreateDirectory(new FileInfo(tmpPath + "/" + tmpData.path).DirectoryName);

                webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(client_DownloadFileCompleted);
                webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                webClient.DownloadFileAsync(new Uri(downloadUrl), tmpPath + "/" + tmpData.path);

                updateFileText(tmpData, true);
            }
            else
            {
                moveFiles();
                for (int i = 0; i < newDlifileList.Count; i++)
                {
                    updateList.Add(newDlifileList[i]);
                }
                ApplicationLogger.Instance.info("InAppUpdater - Amount of Files: " + updateList.Count);
            }
        }

        /// <summary>
        /// Shortens a path to its first and last segments for the status text: "a/b/c/file.txt" has
        /// its first slash at 1 and its last at 5, giving "a/.../file.txt". A path with at most one
        /// slash is shown unchanged.
        /// </summary>
        protected void updateFileText(XmlFile currentfile, bool isDownload)
        {
            if (downloadFileText == null) return;

            String download = "Downloading File:\n";
            if (!isDownload)
            {
                download = "Installing File:\n";
            }

            if (currentfile != null)
            {
                int cIndex = currentfile.path.IndexOf("/");
                int lcIndex = currentfile.path.LastIndexOf("/");
                string finalString = currentfile.path;

                if (cIndex > -1 && lcIndex > -1 && cIndex != lcIndex)
                {
                    finalString = currentfile.path.Substring(0, cIndex) + "/..." + currentfile.path.Substring(lcIndex);
                }

                downloadFileText.text = download + finalString;
            }
        }

        /// <summary>
        /// Only stores the percentage; Update turns it into text and bar width on the next frame.
        /// </summary>
        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                currentFilePercentage = e.ProgressPercentage;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.error("InAppUpdater - client_DownloadProgressChanged ERROR: " + ex.Message);
                isUpdating = false;
                isError = true;
            }
        }

        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // A success counts the file and either installs, when nothing is queued, or starts the
            // next download. A failure stops the chain, because downloadNextFile returns while
            // isError is set.
            if (e.Error == null)
            {
                downloadCounter++;
                if (downloadQueue.Count == 0)
                {
                    //done
                    moveFiles();
                }
                else
                {
                    //not done
                    downloadNextFile();
                }
            }
            else
            {
                ApplicationLogger.Instance.error("InAppUpdater - client_DownloadFileCompleted ERROR: " + e.Error.Message);
                isUpdating = false;
                isError = true;
            }
        }

        /// <summary>
        /// Sorts each file by the second segment of its path. For "content/lib/img/a.png" the root
        /// "content" is dropped, giving "lib/img/a.png", and the file goes to appcmsPath +
        /// "img/a.png". An "xml" second segment sends the file to systemPath in the same way.
        /// Entries under any other segment are not copied.
        /// </summary>
        private void moveFiles()
        {
            try
            {
                if (Directory.Exists(tmpPath))
                {
                    if (!Directory.Exists(appcmsPath))
                    {
                        Directory.CreateDirectory(new FileInfo(appcmsPath).DirectoryName);
                    }

                    for (int i = 0; i < updateList.Count; i++)
                    {
                        string tmpLastFolderName = updateList[i].path.Substring(GetRootFolder(updateList[i].path).Length + 1);

                        if (GetRootFolder(tmpLastFolderName).Equals("lib"))
                        {
                            // Lib
                            string tmpFilePath = tmpLastFolderName.Substring(GetRootFolder(tmpLastFolderName).Length + 1);

                            // Both the source in temp and the target in the content folder must
                            // resolve inside their folders, or the entry is skipped.
                            if (!IsWithinFolder(tmpPath, tmpPath + updateList[i].path) || !IsWithinFolder(appcmsPath, appcmsPath + tmpFilePath))
                            {
                                ApplicationLogger.Instance.warning("InAppUpdater - skipping file outside of content folder: " + updateList[i].path);
                                continue;
                            }

                            if (tmpFilePath.LastIndexOf('/') != -1)
                            {
                                string tmpReceiveFolderPath = tmpFilePath.Substring(0, tmpFilePath.LastIndexOf('/'));
                                if (!Directory.Exists(appcmsPath + tmpReceiveFolderPath + "/"))
                                {
                                    Directory.CreateDirectory(new FileInfo(appcmsPath + tmpReceiveFolderPath + "/").DirectoryName);
                                }
                            }

                            // Existing files are overwritten, so changed content replaces the
                            // installed copy.
                            File.Copy(tmpPath + updateList[i].path, appcmsPath + tmpFilePath, true);
                            updateFileText(updateList[i], false);
                        }
                        else if (GetRootFolder(tmpLastFolderName).Equals("xml"))
                        {
                            // Xml
                            string tmpFilePath = tmpLastFolderName.Substring(GetRootFolder(tmpLastFolderName).Length + 1);

                            if (!IsWithinFolder(tmpPath, tmpPath + updateList[i].path) || !IsWithinFolder(systemPath, systemPath + tmpFilePath))
                            {
                                ApplicationLogger.Instance.warning("InAppUpdater - skipping file outside of system folder: " + updateList[i].path);
                                continue;
                            }

                            if (tmpFilePath.LastIndexOf('/') != -1)
                            {
                                string tmpReceiveFolderPath = tmpFilePath.Substring(0, tmpFilePath.LastIndexOf('/'));
                                if (!Directory.Exists(systemPath + tmpReceiveFolderPath + "/"))
                                {
                                    Directory.CreateDirectory(new FileInfo(systemPath + tmpReceiveFolderPath + "/").DirectoryName);
                                }
                            }

                            File.Copy(tmpPath + updateList[i].path, systemPath + tmpFilePath, true);
                            updateFileText(updateList[i], false);
                        }
                    }

                    // The downloaded index becomes the installed baseline; saveVersion and the
                    // next diff read it from here.
                    File.Copy(tmpPath + "/downloadIndex.xml", systemPath + "/downloadIndex.xml", true);

                    // Temp is deleted only after every copy has succeeded. An exception before
                    // this point leaves temp in place, and startUpdate then treats the next run as
                    // an interrupted download.
                    Directory.Delete(tmpPath, true);
                    ApplicationLogger.Instance.info("InAppUpdater - Files copied, temp deleted.");
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.error("InAppUpdater - error moving files: " + ex);
                isUpdating = false;
                isError = true;
                return;
            }

            ApplicationLogger.Instance.info("InAppUpdater - Move files completed.");

            // Refreshes currentVersion from the index that was just installed.
            saveVersion();

            isUpdating = false;
            isUpdateFinished = true;
            isError = false;
            downloadFileText.text = "";
        }

        /// <summary>
        /// Builds a diff run: loads both indices, removes installed files that vanished or changed,
        /// then queues the new or changed ones. For example, an old index {a:1, b:2} and a new one
        /// {a:1, b:3, c:4} delete b and download b and c.
        /// </summary>
        private void detectChanges()
        {
            loadDownloadIndices();

            //remove enqueued files, since we will create new download queue within function calls.
            downloadQueue.Clear();

            deleteOldFiles();
            downloadNewFiles();
        }

        /// <summary>
        /// The installed index from the system folder fills the old list, and the remote index
        /// fills the new list. The remote index is also saved to temp so moveFiles can make it the
        /// next baseline.
        /// </summary>
        private void loadDownloadIndices()
        {
            oldDlifileList.Clear();
            newDlifileList.Clear();

            xmlDoc.Load(systemPath + "/downloadIndex.xml");

            foreach (XmlNode xnode in xmlDoc.DocumentElement.SelectNodes("/downloadindex/files/file"))
            {
                XmlFile tmpFile = new XmlFile();

                tmpFile.path = xnode.SelectSingleNode("path").InnerText;
                tmpFile.md5 = xnode.Attributes["md5"].Value;
                oldDlifileList.Add(tmpFile);
            }

            xmlDoc.Load(downloadIndexUrl);
            xmlDoc.PreserveWhitespace = true;

            xmlDoc.Save(tmpPath + "/downloadIndex.xml");

            foreach (XmlNode xnode in xmlDoc.DocumentElement.SelectNodes("/downloadindex/files/file"))
            {
                XmlFile tmpFile = new XmlFile();

                tmpFile.path = xnode.SelectSingleNode("path").InnerText;
                tmpFile.md5 = xnode.Attributes["md5"].Value;

                newDlifileList.Add(tmpFile);
            }
        }

        /// <summary>
        /// An old entry counts as kept only when the new index has the same path with the same md5.
        /// Any other entry is deleted from the xml or content folder, derived from the path as in
        /// moveFiles, along with its .meta sibling.
        /// </summary>
        private void deleteOldFiles()
        {
            Debug.LogWarning("deleteOldFiles");
            bool found = false;

            for (int i = 0; i < oldDlifileList.Count; i++)
            {
                found = false;

                for (int j = 0; j < newDlifileList.Count; j++)
                {
                    if (oldDlifileList[i].path.Equals(newDlifileList[j].path) && oldDlifileList[i].md5.Equals(newDlifileList[j].md5))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    string tmpLastFolderName = oldDlifileList[i].path.Substring(GetRootFolder(oldDlifileList[i].path).Length + 1);
                    string tmpFilePath = tmpLastFolderName.Substring(GetRootFolder(tmpLastFolderName).Length + 1);
                    string folder = GetRootFolder(tmpLastFolderName).Equals("xml") ? systemPath : appcmsPath;

                    ApplicationLogger.Instance.info("InAppUpdater - there are files in old dlindex which doesn't exist in new dlindex => remove those files. Files: " + tmpFilePath);
                    if (IsWithinFolder(folder, folder + "/" + tmpFilePath))
                    {
                        File.Delete(folder + "/" + tmpFilePath);
                        File.Delete(folder + "/" + tmpFilePath + ".meta");

                        if (tmpFilePath.LastIndexOf('/') != -1)
                        {
                            string tmpReceiveFolderPath = tmpFilePath.Substring(0, tmpFilePath.LastIndexOf('/'));

                            // Only the file's immediate parent folder is removed, and only when it
                            // has no files and no subfolders left.
                            if (IsWithinFolder(folder, folder + "/" + tmpReceiveFolderPath + "/")
                                && Directory.GetFiles(folder + "/" + tmpReceiveFolderPath + "/").Length < 1 && Directory.GetDirectories(folder + "/" + tmpReceiveFolderPath + "/").Length < 1)
                            {
                                Directory.Delete(folder + "/" + tmpReceiveFolderPath + "/", true);
                            }
                        }
                    }
                    else
                    {
                        ApplicationLogger.Instance.warning("InAppUpdater - skipping file outside of content folder: " + oldDlifileList[i].path);
                    }
                }
            }
        }

        /// <summary>
        /// Queues each new entry whose path and md5 pair is not in the installed index and rebuilds
        /// updateList from exactly these entries, so progress and installing cover only the changed
        /// files.
        /// </summary>
        private void downloadNewFiles()
        {
            updateList.Clear();

            for (int i = 0; i < newDlifileList.Count; i++)
            {
                bool upToDate = false;

                for (int j = 0; j < oldDlifileList.Count; j++)
                {
                    if (newDlifileList[i].path.Equals(oldDlifileList[j].path) && newDlifileList[i].md5.Equals(oldDlifileList[j].md5))
                    {
                        upToDate = true;
                    }
                }

                if (!upToDate)
                {
                    downloadQueue.Enqueue(newDlifileList[i]);
                    updateList.Add(newDlifileList[i]);

                    ApplicationLogger.Instance.info("InAppUpdater - queue: " + downloadQueue.Count + ", path: " + newDlifileList[i].path);
                }
            }

            downloadNextFile();
        }

        /// <summary>
        /// Reads the version element of the installed index, or falls back to "0.0.0" when no index
        /// is stored yet.
        /// </summary>
        private void saveVersion()
        {
            if (xmlDoc == null)
            {
                xmlDoc = new XmlDocument();
            }

            if (File.Exists(systemPath + "/downloadIndex.xml"))
            {
                xmlDoc.Load(systemPath + "/downloadIndex.xml");
                currentVersion = xmlDoc.DocumentElement.SelectSingleNode("/downloadindex/version").InnerText;
                ApplicationLogger.Instance.info("InAppUpdater - CurrentVersion: " + currentVersion);
            }
            else
            {
                this.currentVersion = "0.0.0";
            }
        }

        /// <summary>
        /// Exceptions thrown by the callback are caught and logged, so they never escape into the
        /// coroutine.
        /// </summary>
        private void triggerCallback(System.Action callback)
        {
            if (callback != null)
            {
                try
                {
                    ApplicationLogger.Instance.info("InAppUpdater - Calling callback method!");
                    callback();
                }
                catch (Exception ex)
                {
                    ApplicationLogger.Instance.info("InAppUpdater - Couldn't call callback method, " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Removes the installed index, the content xml files, temp and the whole content folder.
        /// Afterwards saveVersion returns "0.0.0", and the next check asks the server for a full
        /// install.
        /// </summary>
        public void deleteContent()
        {
            downloadCounter = 0;

            if (updateList != null)
            {
                updateList.Clear();
            }

            if (File.Exists(systemPath + "/downloadIndex.xml"))
            {
                File.Delete(systemPath + "/downloadIndex.xml");
            }

            if (File.Exists(systemPath + "/content.xml"))
            {
                File.Delete(systemPath + "/content.xml");
            }

            if (File.Exists(systemPath + "/.json.content.xml"))
            {
                File.Delete(systemPath + "/.json.content.xml");
            }

            if (Directory.Exists(tmpPath))
            {
                Directory.Delete(tmpPath, true);
            }

            if (Directory.Exists(appcmsPath))
            {
                Directory.Delete(appcmsPath, true);
            }

            finishText.text = "Please Check for Update!";
            updateAvailableText.text = "Content Deleted";
        }

        /// <summary>
        /// Resolves both paths to absolute form and compares them ordinally by prefix. The base
        /// gets a trailing separator first, so a folder named "temp2" does not count as inside
        /// "temp".
        /// </summary>
        private static bool IsWithinFolder(string baseFolder, string targetPath)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullBase += Path.DirectorySeparatorChar;
            }
            string fullTarget = Path.GetFullPath(targetPath);
            return fullTarget.StartsWith(fullBase, StringComparison.Ordinal);
        }

        /// <summary>
        /// Climbs with Path.GetDirectoryName until no parent is left and returns the last non-empty
        /// value: "content/lib/img/a.png" gives "content". A path with no directory part is
        /// returned as it is.
        /// </summary>
        private static string GetRootFolder(string path)
        {
            while (true)
            {
                string temp = Path.GetDirectoryName(path);

                if (String.IsNullOrEmpty(temp))
                    break;

                path = temp;
            }

            return path;
        }
    }
}
