/*
 * Edits the three PlayerPrefs values the game reads: board size, whether tiles show numbers, and
 * the path of a board image. Start sets the file browser filters and shows the stored values; a
 * stored path whose file is gone is cleared through OnResetImage. Picking an image saves its path,
 * previews it on the Image sprite and on gameBoardMaterial, and unlocks the numbers toggle, which
 * stays locked and on without an image.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using System.IO;
using System.Collections;
using UnityEngine.UI;
using SimpleFileBrowser;


public class SettingsManager : MonoBehaviour
{
    public TMP_InputField boardSizeInputField;
    public Button selectBoardImageButton;
    public Button ResetImageButton;
    public TextMeshProUGUI imageNameLabel;
    public Toggle numbersToggle;
    public Transform Image;

    public Material gameBoardMaterial;
    

    private const string BoardSizeKey = "BoardSize";
    private const string ShowNumbersKey = "ShowNumbers";
    private const string TexturePathKey = "TexturePath";

    private void Start()
    {
        // Set filters and default extensions for FileBrowser
        FileBrowser.SetFilters(true, new FileBrowser.Filter("Images", ".jpg", ".png", ".jpeg"));
        FileBrowser.SetDefaultFilter(".jpg");
        FileBrowser.SetExcludedExtensions(".lnk", ".tmp", ".zip", ".rar", ".exe");

        LoadSettings();
        imageNameLabel.gameObject.SetActive(false);
    }

    private void LoadSettings()
    {
        int boardSize = PlayerPrefs.GetInt(BoardSizeKey, 3);
        boardSizeInputField.text = boardSize.ToString();

        bool showNumbers = PlayerPrefs.GetInt(ShowNumbersKey, 1) == 1;
        numbersToggle.isOn = showNumbers;
        // Locked unless the stored image is found below.
        numbersToggle.interactable = false;

        string texturePath = PlayerPrefs.GetString(TexturePathKey, "");
        if (!string.IsNullOrEmpty(texturePath) && File.Exists(texturePath))
        {
            StartCoroutine(LoadImageFromFile(texturePath));
            imageNameLabel.text = Path.GetFileName(texturePath);
            selectBoardImageButton.GetComponentInChildren<TextMeshProUGUI>().text = "Image On";
            ResetImageButton.gameObject.SetActive(true);   
            numbersToggle.interactable = true;
        }
        else
        {
            OnResetImage();
        }
    }

    /// <summary>
    /// Text that is not a whole number changes and saves nothing; numbers outside 2 to 10 are
    /// clamped with the field rewritten to match, so 15 is stored as 10.
    /// </summary>
    public void OnBoardSizeChanged()
    {
        if (int.TryParse(boardSizeInputField.text, out int boardSize))
        {
            if (boardSize < 2)
            {
                boardSizeInputField.text = "2";
                boardSize = 2;
            }
            else if (boardSize > 10)
            {
                boardSizeInputField.text = "10";
                boardSize = 10;
            }

            PlayerPrefs.SetInt(BoardSizeKey, boardSize);
        }
    }

    public void OnSelectBoardImage()
    {
        StartCoroutine(ShowLoadDialogCoroutine());
    }

    private IEnumerator ShowLoadDialogCoroutine()
    {
        // Opens a single-file picker and waits for it to close; a cancelled dialog leaves every
        // setting as it was.
        yield return FileBrowser.WaitForLoadDialog(FileBrowser.PickMode.Files, false, null, null, "Load Image", "Load");

        if (FileBrowser.Success)
        {
            // Only one file can be picked, so the first result is the choice; its path is stored
            // for the game to load.
            string path = FileBrowser.Result[0];
            PlayerPrefs.SetString(TexturePathKey, path);
            StartCoroutine(LoadImageFromFile(path));
            imageNameLabel.text = Path.GetFileName(path);
            selectBoardImageButton.GetComponentInChildren<TextMeshProUGUI>().text = "Image On";
            ResetImageButton.gameObject.SetActive(true);
            numbersToggle.interactable = true;
            Image.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// All work runs before the first yield, so the image is in place as soon as the coroutine
    /// starts. Pixels per unit equal to the larger side make that side span one unit whatever the
    /// image's shape.
    /// </summary>
    private IEnumerator LoadImageFromFile(string filePath)
    {
        byte[] fileData = File.ReadAllBytes(filePath);
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(fileData);
        gameBoardMaterial.mainTexture = texture;
        // Undoes the dark colour that OnResetImage sets, so the image shows in its own colours.
        gameBoardMaterial.color = new Color32(255, 255, 255, 255);
        SpriteRenderer spriteRenderer = Image.GetComponent<SpriteRenderer>();
        Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), Mathf.Max(texture.height, texture.width));
        
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = sprite;
            Image.gameObject.SetActive(true);
        }

        yield return null;
    }

    /// <summary>
    /// Returns to the no-image state: clears the stored path and the material texture, darkens the
    /// material, hides the preview and forces numbers on with the toggle locked.
    /// </summary>
    public void OnResetImage()
    {
        gameBoardMaterial.mainTexture = null;
        gameBoardMaterial.color = new Color32(14, 14, 14, 255);
        imageNameLabel.text = "";
        selectBoardImageButton.GetComponentInChildren<TextMeshProUGUI>().text = "No image";
        ResetImageButton.gameObject.SetActive(false);
        PlayerPrefs.DeleteKey(TexturePathKey);
        numbersToggle.isOn = true;
        numbersToggle.interactable = false;
        Image.gameObject.SetActive(false);

    }

    /// <summary>
    /// Stored as 1 or 0, which the game reads back by comparing with 1.
    /// </summary>
    public void OnToggleNumbersChanged()
    {
        PlayerPrefs.SetInt(ShowNumbersKey, numbersToggle.isOn ? 1 : 0);
    }

    

    public void BackButton()
    {
        SceneManager.LoadScene("MenuScene");
    }
}
