using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the current world's levels into the game scene, one at a time and additively, so the
/// scene's controllers outlive a restart. Past the last level it returns to the level list.
/// </summary>
public class LevelManager : MonoBehaviour
{
    #region Events

    public event Action<int> OnLevelWasLoaded;

    #endregion

    #region Data

    private bool loaded;

    #endregion

    #region Properties

    public int CurrentLevel { get; private set; }

    #endregion

    #region Methods

    private IEnumerator Load_Cor(int level, float delay)
    {
        yield return new WaitForSeconds(delay);

        // Debug play has no current world: its scene is loaded again and restarts the level itself.
        if (GameData.CurrentWorld == null)
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
            yield break;
        }

        if (level >= GameData.CurrentWorld.Scenes.Count)
        {
            SceneManager.LoadScene(1);
            yield break;
        }

        if (loaded)
        {
            yield return SceneManager.UnloadSceneAsync(GameData.CurrentWorld.Scenes[CurrentLevel]);
        }

        CurrentLevel = level;
        loaded = true;

        yield return SceneManager.LoadSceneAsync(GameData.CurrentWorld.Scenes[level], LoadSceneMode.Additive);

        // One more frame, so the level's objects have started before the level is set up.
        yield return null;

        OnLevelWasLoaded?.Invoke(level);
    }

    /// <summary>
    /// The first call opens the selected level, later calls the one after the current level.
    /// </summary>
    public void NextLevel(float delay)
    {
        StartCoroutine(Load_Cor(loaded ? CurrentLevel + 1 : GameData.SelectedLevel, delay));
    }

    public void Restart(float delay)
    {
        StartCoroutine(Load_Cor(CurrentLevel, delay));
    }

    #endregion
}
