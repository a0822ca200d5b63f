/*
 * Keeps asset bundles for world manifests in the persistent data folder and checks the server for
 * newer builds by comparing CRC values read from .manifest text files. The coroutines hand results
 * back through the shared fields localCRC, serverCRC and downloadedData rather than return values.
 * Each caller therefore reads a field right after yielding on the coroutine that sets it, before
 * another download resets it. Local and server copies of a bundle are both named after the world
 * manifest's GetName().
 */
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;

public class AssetBundleManager : MonoBehaviour
{
    #region Private Fields

    private uint localCRC;
    private uint serverCRC;

    private byte[] downloadedData;

    #endregion

    #region Private Methods

    /// <summary>
    /// Takes the first number after "CRC:", ignoring case and optional whitespace: "CRC: 123456"
    /// yields 123456. With no match, or with digits too large for a uint, TryParse fails and 0 is
    /// returned, so 0 also means unknown.
    /// </summary>
    uint GetCRC(string manifest)
    {
        uint result = 0;
        try
        {
            string pattern = "CRC:\\s*(\\d+)";
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline);
            Match match = regex.Match(manifest);
            uint.TryParse(match.Groups[1].Value, out result);
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
        }

        return result;
    }

    private void GetCRCFromLocalManifest(WorldManifest worldManifest)
    {
        // Reset first so that a missing or unreadable local manifest leaves 0, which makes any
        // positive server CRC count as new.
        localCRC = 0;

        string manifest_Fullpath = Path.Combine(Application.persistentDataPath, string.Format("{0}.manifest", worldManifest.GetName()));

        if (File.Exists(manifest_Fullpath))
        {
            try
            {
                string text = File.ReadAllText(manifest_Fullpath);

                localCRC = GetCRC(text);
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }

    private IEnumerator GetCRCFromServerManifest(WorldManifest worldManifest)
    {
        // Reset before the request so that a network or HTTP error leaves 0, and CheckNewVersion
        // then reports no new version.
        serverCRC = 0;

        string manifest_Uri = string.Format("{0}{1}.manifest", "http://stats.example/game_data/windows/bundles/", worldManifest.GetName());
        using (UnityWebRequest www = new UnityWebRequest(manifest_Uri))
        {
            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogError(www.error);
                yield break;
            }

            try
            {
                string text = www.downloadHandler.text;

                serverCRC = GetCRC(text);
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }

    private IEnumerator DownloadFileFromServer(string uri)
    {
        // An empty array marks failure; _DownloadBundle tests Length to tell a failed download
        // from a good one.
        downloadedData = new byte[0];

        using (UnityWebRequest www = new UnityWebRequest(uri))
        {
            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogError(www.error);
                yield break;
            }

            try
            {
                downloadedData = www.downloadHandler.data;
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }

    private IEnumerator _DownloadBundle(WorldManifest worldManifest, System.Action<bool> callback)
    {
        bool downloaded = false;
        string nameWithOs = worldManifest.GetName();
        string uri = string.Format("{0}{1}.manifest", "http://stats.example/game_data/windows/bundles/", nameWithOs);
        yield return StartCoroutine(DownloadFileFromServer(uri));
        // Copied into a local after each download because the next DownloadFileFromServer call
        // replaces downloadedData.
        byte[] manifest = downloadedData;
        uri = string.Format("{0}{1}", "http://stats.example/game_data/windows/bundles/", nameWithOs);
        yield return StartCoroutine(DownloadFileFromServer(uri));
        byte[] data = downloadedData;

        // Files are written only when both the manifest and the bundle arrived non-empty;
        // otherwise the callback gets false and nothing on disk changes.
        if (manifest.Length > 0 && data.Length > 0)
        {
            string localPath_Manifest = Path.Combine(Application.persistentDataPath, string.Format("{0}.manifest", nameWithOs));
            string localPath = Path.Combine(Application.persistentDataPath, nameWithOs);
            try
            {
                File.WriteAllBytes(localPath_Manifest, manifest);
                File.WriteAllBytes(localPath, data);

                downloaded = true;
            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex);
                // If writing the bundle fails after the manifest was saved, the manifest is
                // deleted so the local CRC reads as 0 and a later CheckNewVersion still sees the
                // server build as new.
                if (File.Exists(localPath_Manifest))
                    File.Delete(localPath_Manifest);
            }
        }

        callback.Invoke(downloaded);
    }

    #endregion

    #region Public Methods

    public void DownloadBundle(WorldManifest worldManifest, System.Action<bool> callback)
    {
        StartCoroutine(_DownloadBundle(worldManifest, callback));
    }

    /// <summary>
    /// The caller must run this as a coroutine. Example: local CRC 0 (no manifest file) and server
    /// CRC 42 give true; a failed server request gives server CRC 0 and so false, even when the
    /// local file is missing.
    /// </summary>
    public IEnumerator CheckNewVersion(WorldManifest worldManifest, System.Action<bool> callback)
    {
        GetCRCFromLocalManifest(worldManifest);
        yield return StartCoroutine(GetCRCFromServerManifest(worldManifest));

        bool hasNew = serverCRC > 0 && localCRC != serverCRC;
        callback.Invoke(hasNew);
    }

    public bool BundleExists(WorldManifest worldManifest)
    {
        // Checks only the bundle file, not its manifest, at the same path GetBundle loads from.
        string localPath = Path.Combine(Application.persistentDataPath, worldManifest.GetName());
        return File.Exists(localPath);
    }

    public AssetBundle GetBundle(WorldManifest worldManifest)
    {
        string localPath_Bundle = Path.Combine(Application.persistentDataPath, worldManifest.GetName());

        return AssetBundle.LoadFromFile(localPath_Bundle);
    }

    #endregion

    #region Unity Methods

    private void Start()
    {

    }


    #endregion
}
