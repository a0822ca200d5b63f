/*
 * Builds the world selection screen. It merges a world list saved on the device with one fetched
 * from a server, then resolves each world's preview image, receipt and bundle status before
 * listing it. Init fixes the order: read the local file, fetch the server list, merge into
 * localWorlds, start the purchaser, fetch previews, compute statuses, save, and fill the first
 * tab. localWorlds is the state every later step reads and writes, and worlds are matched across
 * lists, receipts and purchases by lowercased name. Clicks, purchaser callbacks and tab changes
 * then update statuses, rebuild the list and save again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

[Serializable]
public class WorldManifest
{
    public string Name;
    public string Author;
    public Difficulty Difficulty;
    public Preview Preview;
    public int HelpSteps;
    public float Price;
    public Status Status;
    public bool HasReceipt;
    public List<LevelData> LevelsData;
    public List<UserData> UserData;

    /// <summary>
    /// Not written to JSON. It is filled from the opened bundle's scene paths when a world is
    /// played, or copied from the server manifest during the merge.
    /// </summary>
    [NonSerialized]
    public List<string> Scenes;

    /// <summary>
    /// This lowercased form is the key for matching server and local worlds and the name handed to
    /// the purchaser. GetOriginalName returns the case as stored.
    /// </summary>
    public string GetName()
    {
        return Name.ToLower();
    }

    public string GetOriginalName()
    {
        return Name;
    }

    /// <summary>
    /// Builds a one-level manifest that points at a single scene named DebugScene and holds one
    /// empty progress record, so UserData[0] exists.
    /// </summary>
    public static WorldManifest CreateMock(LevelData levelData)
    {
        return new WorldManifest
        {
            Name = "Mock",
            HelpSteps = 100,
            Scenes = new List<string>
            {
                "DebugScene"
            },
            UserData = new List<UserData>
            {
                new UserData()
            },
            LevelsData = new List<LevelData>
            {
                levelData
            }
        };
    }
}

[Serializable]
public class LevelData
{
    public int MinSteps;
    public int MaxSteps;
    public int MinTime;
}

/// <summary>
/// Progress for one level. The merge appends one entry only when every existing entry is Complete.
/// StartTime and EndTime are never written to the file.
/// </summary>
[Serializable]
public class UserData
{
    public float Score;
    public int Rating;
    public int Steps;
    public int Attempts;
    public int HelpStepsShown;
    public double Duration;
    public bool Complete;

    [NonSerialized]
    public float StartTime;
    [NonSerialized]
    public float EndTime;
}

/// <summary>
/// Root object of the worlds file. JsonUtility writes its public List field, and the device copy is
/// additionally encrypted.
/// </summary>
[Serializable]
public class Worlds
{
    private const string PASSWORD = "YOUR_PASSWORD";
    private const string SALT = "YOUR_SALT";

    public List<WorldManifest> List;

    #region Encryption

    private static string Encrypt(string value, string password, string salt)
    {
        // Key and IV are derived with PBKDF2 from the password and the UTF-16 salt bytes. KeySize
        // and BlockSize are in bits, so >> 3 gives bytes: a 192-bit key needs 24 bytes and a
        // 64-bit block needs an 8-byte IV. Both come from one derived stream in that order, and
        // Decrypt must repeat that order to get the same values.
        var deriveBytes = new Rfc2898DeriveBytes(password, Encoding.Unicode.GetBytes(salt));

        SymmetricAlgorithm cryptoService = new TripleDESCryptoServiceProvider();

        var key = deriveBytes.GetBytes(cryptoService.KeySize >> 3);
        var iv = deriveBytes.GetBytes(cryptoService.BlockSize >> 3);

        var encryptor = cryptoService.CreateEncryptor(key, iv);

        using (var memoryStream = new MemoryStream())
        {
            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
            {
                using (var writer = new StreamWriter(cryptoStream, Encoding.Unicode))
                {
                    writer.Write(value);
                }
            }

            // The writer and crypto stream are disposed before ToArray so the final padded block
            // is flushed into memoryStream. That is why the return sits outside their using
            // blocks.
            return Convert.ToBase64String(memoryStream.ToArray());
        }
    }

    /// <summary>
    /// Mirrors Encrypt: text is Base64 ciphertext of UTF-16 JSON. A wrong key or damaged input
    /// throws from the Base64 or stream decoding, and Load catches that.
    /// </summary>
    private static string Decrypt(string text, string password, string salt)
    {
        var deriveBytes = new Rfc2898DeriveBytes(password, Encoding.Unicode.GetBytes(salt));

        SymmetricAlgorithm cryptoService = new TripleDESCryptoServiceProvider();

        var key = deriveBytes.GetBytes(cryptoService.KeySize >> 3);
        var iv = deriveBytes.GetBytes(cryptoService.BlockSize >> 3);

        var decrypter = cryptoService.CreateDecryptor(key, iv);

        using (var memoryStream = new MemoryStream(Convert.FromBase64String(text)))
        {
            using (var cryptoStream = new CryptoStream(memoryStream, decrypter, CryptoStreamMode.Read))
            {
                using (var reader = new StreamReader(cryptoStream, Encoding.Unicode))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }

    #endregion

    public string Save(bool encrypt = true)
    {
        // Writes into the device's persistent data folder.
        return Save(Application.persistentDataPath, encrypt);
    }

    /// <summary>
    /// Returns an empty string on success and the exception message on failure instead of throwing,
    /// so callers test the result with IsNullOrEmpty. An existing file is overwritten.
    /// </summary>
    public string Save(string path, bool encrypt = true)
    {
        try
        {
            path = Path.Combine(path, Constants.DATA_FILE_NAME);

            var text = JsonUtility.ToJson(this);

            if (encrypt)
            {
                text = Encrypt(text, PASSWORD, SALT);
            }

            File.WriteAllText(path, text);

            return string.Empty;
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Save local worlds error: {0}", e.Message));

            return e.Message;
        }
    }

    /// <summary>
    /// Returns null both when no file exists and when reading, decrypting or parsing fails. Load
    /// always decrypts, so it only reads files saved with encrypt left true.
    /// </summary>
    public static Worlds Load()
    {
        Worlds worlds = null;

        var path = Path.Combine(Application.persistentDataPath, Constants.DATA_FILE_NAME);

        if (File.Exists(path))
        {
            try
            {
                worlds = JsonUtility.FromJson<Worlds>(Decrypt(File.ReadAllText(path), PASSWORD, SALT));
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("Load local worlds error: {0}", e.Message));

                // Kept aside, so that the list saved next does not take the progress and receipts
                // it holds.
                File.Copy(path, path + ".bak", true);
            }
        }

        return worlds;
    }
}

/// <summary>
/// Url starts as a remote address and is replaced by a local file path once the image is saved.
/// Hash identifies the image bytes last fetched.
/// </summary>
[Serializable]
public class Preview
{
    public string Hash;
    public string Url;

    [NonSerialized]
    public Sprite Sprite;

    #region Hash

    /// <summary>
    /// Returns the 16-byte MD5 digest as 32 uppercase hex characters, two per byte via X2.
    /// </summary>
    public string GetMD5Hash(byte[] data)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(data);

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < hash.Length; i++)
            {
                sBuilder.Append(hash[i].ToString("X2"));
            }

            return sBuilder.ToString();
        }
    }

    #endregion
}

public class WorldManager : MonoBehaviour
{
    [SerializeField]
    private AssetBundleManager assetBundleManager;
    [SerializeField]
    private Purchaser purchaser;
    [SerializeField]
    private GameObject worldPrefab;

    [Header("UI")]
    [SerializeField]
    private Tabs tabs;
    [SerializeField]
    private RectTransform worldList;
    [SerializeField]
    private Error error;
    [SerializeField]
    private Loading loading;

    /// World list on the server
    private Worlds serverWorlds;
    /// World list on the device
    private Worlds localWorlds;

    /// <summary>
    /// Holds at most one pending error. A newer one replaces it, and ShowLastError displays it and
    /// clears it.
    /// </summary>
    private Error.ErrorData lastError = null;

    /// <summary>
    /// Set only at the end of Init. The Escape check and UpdateStatusesAndFilter wait for it.
    /// </summary>
    private bool inited = false;

    /// <summary>
    /// LoadImage replaces the 160x160 starting size with the image's own size, so the rect reads
    /// width and height afterwards. The pivot is the centre.
    /// </summary>
    private Sprite SpriteFromBytes(byte[] bytes)
    {
        var texture = new Texture2D(160, 160);

        texture.LoadImage(bytes);

        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
    }

    /// <summary>
    /// On a read or decode failure the error is logged and null is returned.
    /// </summary>
    private Sprite LoadSprite(string path)
    {
        Sprite sprite = null;

        try
        {
            var bytes = File.ReadAllBytes(path);

            sprite = SpriteFromBytes(bytes);
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("Load sprite error: {0}", e.Message));
        }

        return sprite;
    }

    /// <summary>
    /// On any failure the sprite and hash are cleared, so on the next run the hash comparison in
    /// UpdatePreviews differs from a non-empty server hash and the image is fetched again.
    /// </summary>
    private IEnumerator DownloadPreview(Preview preview)
    {
        using (var webRequest = new UnityWebRequest(preview.Url))
        {
            webRequest.downloadHandler = new DownloadHandlerBuffer();

            yield return webRequest.SendWebRequest();

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.LogError(webRequest.error);

                preview.Sprite = null;
                preview.Hash = string.Empty;
            }
            else
            {
                var bytes = new byte[0];

                try
                {
                    bytes = webRequest.downloadHandler.data;
                    preview.Sprite = SpriteFromBytes(bytes);

                    preview.Hash = preview.GetMD5Hash(bytes);
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("Download preview error: {0}", e.Message));

                    preview.Sprite = null;
                    preview.Hash = string.Empty;
                }

                if (preview.Sprite != null)
                {
                    try
                    {
                        // The file name comes from the URL. Url then points at the local copy so
                        // later runs load from disk. If writing fails, Url stays remote and the
                        // sprite exists only in memory.
                        var path = Path.Combine(Application.persistentDataPath, Path.GetFileName(preview.Url));
                        File.WriteAllBytes(path, bytes);

                        preview.Url = path;
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(string.Format("Save preview error: {0}", e.Message));
                    }
                }
            }
        }
    }

    #region Error

    /// <summary>
    /// Clearing after showing keeps one error from appearing twice when several steps call this.
    /// </summary>
    private void ShowLastError()
    {
        if (lastError != null)
        {
            error.Apply(lastError);

            lastError = null;
        }
    }

    #endregion

    #region Worlds

    /// <summary>
    /// serverWorlds stays null after a network, HTTP or parse failure, and UpdateWorlds then keeps
    /// the local list as it is. Unlike the device file, the server list is read as plain JSON.
    /// </summary>
    private IEnumerator GetServerWorlds()
    {
        const string worldsUrl = "http://games.example/game_data/windows/";

        serverWorlds = null;

        using (var webRequest = new UnityWebRequest(string.Format("{0}{1}", worldsUrl, Constants.DATA_FILE_NAME)))
        {
            webRequest.downloadHandler = new DownloadHandlerBuffer();

            yield return webRequest.SendWebRequest();

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.LogError(webRequest.error);
            }
            else
            {
                try
                {
                    var text = webRequest.downloadHandler.text;

                    serverWorlds = JsonUtility.FromJson<Worlds>(text);
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("Download server worlds error: {0}", e.Message));
                }
            }
        }
    }

    #endregion

    #region World list

    private void GetLocalWorlds()
    {
        localWorlds = Worlds.Load();
    }

    /// <summary>
    /// Gives every world at least one UserData entry before writing, so none is saved with an empty
    /// progress list. A failed save is stored in lastError and only appears at a later
    /// ShowLastError call.
    /// </summary>
    private void SaveLocalWorlds()
    {
        if (localWorlds != null)
        {
            for (int i = 0; i < localWorlds.List.Count; i++)
            {
                if (localWorlds.List[i].UserData == null)
                {
                    localWorlds.List[i].UserData = new List<UserData>();
                }

                if (localWorlds.List[i].UserData.Count == 0)
                {
                    localWorlds.List[i].UserData.Add(new UserData());
                }
            }

            var result = localWorlds.Save();

            if (!string.IsNullOrEmpty(result))
            {
                lastError = new Error.ErrorData(
                    Errors.ERROR_SAVING_FILE,
                    result, true);
            }
        }
    }

    /// <summary>
    /// Waits one frame, then merges. If neither list exists, it records a connection error. If only
    /// the server list exists, it becomes the local one. Otherwise each server world is added when
    /// new, or it refreshes a local world's author, scenes, difficulty, help steps and level data.
    /// Price, Preview, Status, receipt and progress stay as stored locally.
    /// </summary>
    private IEnumerator UpdateWorlds()
    {
        yield return 0;

        if (localWorlds == null && serverWorlds == null)
        {
            lastError = new Error.ErrorData(
                Errors.CANT_GET_WORLDS_LIST,
                Errors.CHECK_INTERNET_CONNECTION);

            yield break;
        }

        if (localWorlds == null && serverWorlds != null)
        {
            // Both fields then reference the same object, so the loop below matches each world
            // with itself.
            localWorlds = serverWorlds;
        }

        if (localWorlds != null && serverWorlds != null)
        {
            for (int i = 0; i < serverWorlds.List.Count; i++)
            {
                var localWorld = localWorlds.List.Find(w => w.GetName() == serverWorlds.List[i].GetName());
                if (localWorld == null)
                {
                    localWorlds.List.Add(serverWorlds.List[i]);
                }
                else
                {
                    localWorld.Author = serverWorlds.List[i].Author;
                    localWorld.Scenes = serverWorlds.List[i].Scenes;
                    localWorld.Difficulty = serverWorlds.List[i].Difficulty;
                    localWorld.HelpSteps = serverWorlds.List[i].HelpSteps;

                    localWorld.LevelsData = new List<LevelData>(serverWorlds.List[i].LevelsData);

                    // Reconciles progress with the new level count. With 4 levels and 2 entries,
                    // both complete, completeCount is 2: that equals the entry count and is below
                    // 4, so a third entry is added. Five complete entries against 4 levels are cut
                    // to 4. Nothing changes while no entry is complete.
                    var completeCount = localWorld.UserData.Count(ud => ud.Complete);
                    if (completeCount != 0)
                    {
                        if (completeCount > localWorld.LevelsData.Count)
                        {
                            localWorld.UserData = localWorld.UserData.Take(localWorld.LevelsData.Count).ToList();
                        }
                        else if (completeCount == localWorld.UserData.Count && completeCount < localWorld.LevelsData.Count)
                        {
                            localWorld.UserData.Add(new UserData());
                        }
                    } 
                }
            }
        }
    }

    #endregion

    #region Preview

    /// <summary>
    /// Reads localWorlds without a null check. Init calls this only when the list exists.
    /// </summary>
    private IEnumerator UpdatePreviews()
    {
        for (int i = 0; i < localWorlds.List.Count; i++)
        {
            if (serverWorlds != null)
            {
                var serverWorld = serverWorlds.List.Find(w => w.GetName() == localWorlds.List[i].GetName());
                // A differing hash means the server holds a new image. A successful download
                // replaces Url with a local path.
                if (serverWorld != null && localWorlds.List[i].Preview.Hash != serverWorld.Preview.Hash)
                {
                    localWorlds.List[i].Preview.Url = serverWorld.Preview.Url;

                    yield return StartCoroutine(DownloadPreview(localWorlds.List[i].Preview));
                }
            }

            // After a successful download Url is a local path, so this branch reloads the sprite
            // from disk. A Url that is still remote, from a failed or never-made download,
            // triggers a fresh download.
            if (!File.Exists(localWorlds.List[i].Preview.Url))
            {
                yield return StartCoroutine(DownloadPreview(localWorlds.List[i].Preview));
            }
            else
            {
                localWorlds.List[i].Preview.Sprite = LoadSprite(localWorlds.List[i].Preview.Url);
            }
        }
    }

    #endregion

    #region Status

    /// <summary>
    /// Receipts are read only while the purchaser is initialized, and once HasReceipt is true
    /// nothing here resets it. If the bundle is on the device, a free world gets Update or Play
    /// from CheckNewVersion. A paid world gets that same answer only with a receipt and is Purchase
    /// otherwise. Without the bundle, a free world or a paid one with a receipt is Download, and
    /// anything else is Purchase.
    /// </summary>
    private IEnumerator UpdateStatuses()
    {
        if (purchaser.IsInitialized)
        {
            for (int i = 0; i < localWorlds.List.Count; i++)
            {
                var localWorld = localWorlds.List[i];

                if (!localWorld.HasReceipt)
                {
                    localWorld.HasReceipt = purchaser.HasReceipt(localWorld.GetName());
                }
            }
        }

        for (int i = 0; i < localWorlds.List.Count; i++)
        {
            var localWorld = localWorlds.List[i];

            if (assetBundleManager.BundleExists(localWorld))
            {
                if (localWorld.Price > 0.0f)
                {
                    // Copied so the callback writes to the world checked in this iteration. The
                    // delegate captures the variable, and the for loop's i is shared across
                    // iterations.
                    var iterator = i;
                    
                    // Does newer version exists?
                    yield return StartCoroutine(assetBundleManager.CheckNewVersion(localWorlds.List[iterator],
                        delegate (bool newVersion) // newVersionExists
                        {
                            if (newVersion)
                            {
                                localWorlds.List[iterator].Status = localWorlds.List[iterator].HasReceipt ? Status.Update : Status.Purchase;
                            }
                            else
                            {
                                localWorlds.List[iterator].Status = localWorlds.List[iterator].HasReceipt ? Status.Play : Status.Purchase;
                            }
                        }
                    ));
                }
                else
                {
                    var iterator = i;
                    
                    // Does newer version exists?
                    yield return StartCoroutine(assetBundleManager.CheckNewVersion(localWorlds.List[iterator],
                        delegate (bool newVersion) // newVersionExists
                        {
                            localWorlds.List[iterator].Status = newVersion ? Status.Update : Status.Play;
                        }
                    ));
                }
            }
            else
            {
                if (localWorld.Price > 0.0f)
                {
                    localWorld.Status = localWorld.HasReceipt ? Status.Download : Status.Purchase;
                }
                else
                {
                    localWorld.Status = Status.Download;
                }
            }
        }
    }

    /// <summary>
    /// Purchaser initialization can finish before Init does. This waits for inited and for the
    /// loading overlay to close, then recomputes statuses with receipts and rebuilds the selected
    /// tab.
    /// </summary>
    private IEnumerator UpdateStatusesAndFilter()
    {
        while (!inited)
        {
            yield return 0;
        }

        while (loading.Enabled)
        {
            yield return 0;
        }

        yield return StartCoroutine(UpdateStatuses());

        Filter(tabs.SelectedIndex);
    }

    #endregion

    #region Filter

    /// <summary>
    /// Clears the list first, so it stays empty when localWorlds is null or the index matches no
    /// case. Destroy is deferred to the end of the frame, so removing children while iterating the
    /// transform works.
    /// </summary>
    private void Filter(int index)
    {
        foreach (Transform child in worldList)
        {
            Destroy(child.gameObject);
        }

        if (localWorlds == null)
        {
            return;
        }

        List<WorldManifest> worlds = null;

        switch (index)
        {
            case 0: 
                // Tab 0 keeps worlds whose Status value is numerically above Purchase, so it
                // depends on how Status is declared. Tab 1 keeps free worlds and tab 2 paid ones.
                worlds = localWorlds.List.Where(w => (int)w.Status > (int)Status.Purchase).ToList();
                break;
            case 1:
                worlds = localWorlds.List.Where(w => w.Price == 0.0f).ToList();
                break;
            case 2:
                worlds = localWorlds.List.Where(w => w.Price > 0.0f).ToList();
                break;
        }
        
        if (worlds != null)
        {
            // Higher Status values are listed first.
            worlds = worlds.OrderByDescending(w => (int)w.Status).ToList(); // By status

            for (int i = 0; i < worlds.Count; i++)
            {
                var world = Instantiate(worldPrefab, worldList).GetComponent<World>();
                world.OnClick += World_OnClick;
                world.Assign(worlds[i]);
            }
        }
    }

    #endregion

    #region UI events

    /// <summary>
    /// Acts on the clicked world's current status. Play opens it, Download and Update fetch its
    /// bundle, and Purchase starts a purchase by its lowercased name.
    /// </summary>
    private void World_OnClick(World sender)
    {
        if (sender.Manifest.Status == Status.Play)
        {
            if (assetBundleManager.BundleExists(sender.Manifest))
            {
                var bundle = assetBundleManager.GetBundle(sender.Manifest);
                if (bundle != null)
                {
                    var worldScenes = bundle.GetAllScenePaths();

                    GameData.Bundle = bundle;

                    GameData.Worlds = localWorlds;
                    GameData.CurrentWorld = sender.Manifest;
                    // Scene names are sorted as strings, which sets the level order. Level01,
                    // Level02 and Level10 keep that order, but Level2 would come after Level10.
                    GameData.CurrentWorld.Scenes = worldScenes
                        .Select(path => Path.GetFileNameWithoutExtension(path))
                        .OrderBy(s => s).ToList(); // Key feature: order of scenes

                    // Loads the scene at build index 1, which replaces this one. GameData carries
                    // the bundle and the worlds across.
                    SceneManager.LoadScene(1);
                }
            }
            else
            {
                error.SetText(Errors.WORLD_FILE_NOT_FOUND);
                error.Show(true);
            }
        }
        else if (sender.Manifest.Status == Status.Download || sender.Manifest.Status == Status.Update)
        {
            loading.Show(Loading.DOWNLOADING_TEXT);
            // On success the tile is reassigned to show Play and the list is saved. A save error
            // waits in lastError.
            assetBundleManager.DownloadBundle(sender.Manifest, delegate (bool downloaded)
            {
                loading.Hide();

                if (downloaded)
                {
                    sender.Manifest.Status = Status.Play;
                    sender.Assign(sender.Manifest);
                    
                    SaveLocalWorlds();
                }
                else
                {
                    error.SetText(
                        Errors.WORLD_DOWNLOAD_ERROR,
                        Errors.CHECK_INTERNET_CONNECTION);
                    error.Show(true);
                }
            });
        }
        else if (sender.Manifest.Status == Status.Purchase)
        {
            if (purchaser.IsInitialized)
            {
                // Uses the same lowercased name passed to purchaser.Initialize in Init.
                purchaser.Buy(sender.Manifest.GetName());
            }
            else
            {
                // The connection hint is added only when the device reports no network
                // reachability.
                error.SetText(
                    Errors.IN_APP_PURCHASE_IS_UNAVAILABLE,
                    Application.internetReachability == NetworkReachability.NotReachable
                    ? Errors.CHECK_INTERNET_CONNECTION : null);
                error.Show(true);
            }
        }
    }

    #endregion

    #region Purchaser events

    /// <summary>
    /// Statuses are recomputed after the purchaser starts, because receipts may only be readable
    /// now.
    /// </summary>
    private void Purchaser_OnInitializeComplete()
    {
        if (localWorlds != null)
        {
            StartCoroutine(UpdateStatusesAndFilter());
        }
    }

    /// <summary>
    /// Statuses are recomputed after a failure too, so every world still gets a status. Receipt
    /// checks depend on purchaser.IsInitialized.
    /// </summary>
    private void Purchaser_OnInitializeError(InitializationFailureReason e)
    {
        if (localWorlds != null)
        {
            StartCoroutine(UpdateStatusesAndFilter());
        }
    }

    /// <summary>
    /// Shown at once, replacing any pending error.
    /// </summary>
    private void Purchaser_OnPurchaseError(PurchaseFailureReason e)
    {
        lastError = new Error.ErrorData(
            Errors.PURCHASE_FAILED,
            string.Format("Description: {0}", e.ToString()), true);

        ShowLastError();
    }

    private void Purchaser_OnPurchaseComplete(string world)
    {
        // The product name is compared ordinally with the lowercased world name, which is the form
        // given to the purchaser.
        var localWorld = localWorlds.List.Find(w => string.Equals(w.GetName(), world, StringComparison.Ordinal));

        localWorld.HasReceipt = true;
        // Download, because the bundle still has to be fetched. The list is then rebuilt and
        // saved, and any save error is shown.
        localWorld.Status = Status.Download;

        Filter(tabs.SelectedIndex);
        
        SaveLocalWorlds();

        ShowLastError();
    }

    #endregion

    #region Tabs events

    private void Tabs_OnTabClick(int index)
    {
        // Only tabs 0 to 2 have filters. Other tabs leave the list as it is.
        if (index < 3)
        {
            Filter(index);
        }
    }

    #endregion

    #region Debug

    /// <summary>
    /// Replaces each world's progress with one complete, three-rated, max-score entry per level.
    /// This stays in memory until the next save.
    /// </summary>
    private void PatchWalkthrough()
    {
        if (localWorlds == null)
        {
            return;
        }

        for (int i = 0; i < localWorlds.List.Count; i++)
        {
            localWorlds.List[i].UserData.Clear();

            for (int j = 0; j < localWorlds.List[i].LevelsData.Count; j++)
            {
                localWorlds.List[i].UserData.Add(new UserData()
                {
                    Complete = true,
                    Rating = 3,
                    Score = Constants.MAX_SCORE
                });
            }
        }
    }

    #endregion

    #region Unity callbacks

    private void Start()
    {
        // Handlers are attached before Init starts, so purchaser callbacks raised during Init
        // reach them.
        tabs.OnTabClick += Tabs_OnTabClick;
        purchaser.OnInitializeComplete += Purchaser_OnInitializeComplete;
        purchaser.OnInitializeError += Purchaser_OnInitializeError;
        purchaser.OnPurchaseComplete += Purchaser_OnPurchaseComplete;
        purchaser.OnPurchaseError += Purchaser_OnPurchaseError;

        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        lastError = null;

        loading.Show(Loading.UPDATING_TEXT);

        if (GameData.Bundle != null)
        {
            // Unloading with true also frees assets loaded from the bundle of the world last
            // played.
            GameData.Bundle.Unload(true);
        }

        // The local file is read before the server request so UpdateWorlds can merge both.
        GetLocalWorlds();
        yield return StartCoroutine(GetServerWorlds());

        yield return StartCoroutine(UpdateWorlds());
        if (localWorlds != null)
        {
            // Initialization finishes later through the purchaser events, which rerun statuses.
            // UpdateStatuses below uses receipts only if the purchaser is already initialized.
            purchaser.Initialize(localWorlds.List.Select(w => w.GetName()).ToList());
            yield return StartCoroutine(UpdatePreviews());
            yield return StartCoroutine(UpdateStatuses());

            SaveLocalWorlds();
        }

        // Runs even without any list, and Filter then only clears it.
        Filter(0);

        loading.Hide();

        ShowLastError();

        // Set last, so Escape and UpdateStatusesAndFilter wait for the whole sequence.
        inited = true;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && inited)
        {
            Application.Quit();
        }
    }

    private void OnDestroy()
    {
        // Stops this component's running coroutines, such as Init or a waiting
        // UpdateStatusesAndFilter.
        StopAllCoroutines();
    }

    #endregion
}
