/*
 * Ends a level from the tree. A win waits reloadLevelDelay seconds and then asks CrossSceneInfo to
 * load the next scene. A loss plays the death sound and animation and shows the lose screen after
 * gameOverDelay seconds. Both delays use Invoke by method name, so ReloadLevel and
 * ShowGameOverScreen must keep their names.
 */
using UnityEngine;

public class ManaTree : MonoBehaviour {
    /*
     * Handles mana achieving its goal
     */

    public string gameOverAnimBoolName = "GameOver";
    public float reloadLevelDelay = 1f;
    public float gameOverDelay = 1f;
    public Animator animTree;
    public GameObject treeDieSound;

    public void WinGame()
    {
        Invoke("ReloadLevel", this.reloadLevelDelay);
    }

    public void LoseGame()
    {
        Instantiate(treeDieSound, this.transform.position, Quaternion.identity);
        this.animTree.SetBool(this.gameOverAnimBoolName, true);
        Invoke("ShowGameOverScreen", this.gameOverDelay);
    }

    public void ReloadLevel()
    {
        CrossSceneInfo.SINGLETON.LoadNextScene();
    }

    public void ShowGameOverScreen()
    {
        CrossSceneInfo.SINGLETON.ShowLooseScreen();
    }
}
