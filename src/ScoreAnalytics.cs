/*
 * Sends a finished level's world, level number, steps, time and score, together with the device's
 * unique identifier, to a stats server. The web request is started and left to run, and its
 * response is ignored.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class ScoreAnalytics : MonoBehaviour
{
    #region Constants

    private const string REQUEST = "http://stats.example/stat.php?deviceId={0}&world={1}&level={2}&steps={3}&time={4}&score={5}";

    #endregion

    #region Private Methods

    private string ConvertFloat(float value)
    {
        // float.ToString follows the current culture, so a value written as 12,5 in that culture
        // is sent as 12.5.
        return value.ToString().Replace(',', '.');
    }

    private IEnumerator Send_Cor(string world, int level, int steps, float time, float score)
    {
        string scoreText = ConvertFloat(score);
        string timeText = ConvertFloat(time);
        // The arguments fill the query placeholders in order, and world is inserted as given.
        string request = string.Format(REQUEST, SystemInfo.deviceUniqueIdentifier, world, level.ToString(), steps, timeText, scoreText);

        using (UnityWebRequest www = new UnityWebRequest(request))
        {
            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.SendWebRequest();
        }
    }

    #endregion

    #region Public Methods

    public void Send(string world, int level, int steps, float time, float score)
    {
        StartCoroutine(Send_Cor(world, level, steps, time, score));
    }

    #endregion


    #region Unity Methods

    private void Start()
    {

    }


    #endregion
}
