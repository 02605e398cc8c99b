/*
 * Menu button handlers that each load a scene by name or quit; PlayGame also sets the custom
 * cursor, which GameManager1 resets to the system cursor in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public Texture2D cursor;
    public void PlayGame() {
        Cursor.SetCursor(cursor, Vector2.zero, CursorMode.Auto);
        SceneManager.LoadScene("GameScene");
    }

    public void OpenSettings()
    {
        SceneManager.LoadScene("SettingsScene");
    }

    public void OpenScores() {
        SceneManager.LoadScene("BestTimesScene");
    }

    public void QuitGame() {
        Application.Quit();
    }
}
