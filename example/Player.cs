// The console player: it does the engine's part for the game's scripts. It builds each scene's
// objects with the fields that the scene would give them, calls Awake, Start and Update, and turns
// typed lines into clicks and button presses. Start it with `dotnet run --project example`.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Player
{
    /// <summary>
    /// Each name is a command word and also the public method it runs; Pressed finds the owner by
    /// reflection, and Screen offers only those that a behaviour of the current scene defines.
    /// </summary>
    static readonly string[] buttons = { "PlayGame", "OpenSettings", "OpenScores", "QuitGame", "BackButton", "ResetTimes", "OnSelectBoardImage", "OnResetImage" };
    /// <summary>
    /// The current scene's top-level objects, in the order that Awake, Start, Update and the screen
    /// visit them; Load clears it.
    /// </summary>
    readonly List<GameObject> roots = new List<GameObject>();
    string sceneName;
    /// <summary>
    /// Set only while GameScene is loaded and null elsewhere, which turns off the click command;
    /// Size and Grid read its children as the placed pieces.
    /// </summary>
    public Transform board;
    public bool quit;
    /// <summary>
    /// LoadScene only records the name here; Do builds that scene once all of the frame's Update
    /// calls are done, so the old scene finishes its frame first.
    /// </summary>
    string nextScene;

    public Player(string prefsPath)
    {
        PlayerPrefs.Load(prefsPath);
        SceneManager.loader = name => nextScene = name;
        Application.quitting += () => quit = true;
        Load("MenuScene");
    }

    public static void Main()
    {
        Player player = new Player("playerprefs.txt");
        Console.Write(player.Screen());
        string line;
        // The loop ends on QuitGame or at the end of input, when ReadLine gives null.
        while (!player.quit && (line = Console.ReadLine()) != null)
            Console.Write(player.Do(line));
        // Input that ends without QuitGame still runs Application.Quit, which saves the prefs.
        if (!player.quit)
            Application.Quit();
    }

    static T Make<T>(string name, Transform parent = null) where T : Component, new()
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        return gameObject.AddComponent<T>();
    }

    // Sets fields by name, private ones too, as the engine's scene loader does.
    public static void Set(object target, params (string name, object value)[] fields)
    {
        // Only non-public instance fields are searched, so for a public or absent name GetField
        // gives null and SetValue throws.
        foreach ((string name, object value) in fields)
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    void Load(string name)
    {
        sceneName = name;
        roots.Clear();
        board = null;
        if (name == "MenuScene")
        {
            MainMenu menu = Make<MainMenu>("Menu");
            menu.cursor = new Texture2D(32, 32);
            roots.Add(menu.gameObject);
        }
        else if (name == "GameScene")
        {
            Camera camera = Make<Camera>("Camera");
            board = new GameObject("Board").transform;
            // The piece template goes to the manager as piecePrefab but stays out of roots, so it
            // gets no Awake, Start or Update and is never printed; its child carries the number
            // label.
            Transform piece = Make<SpriteRenderer>("Piece").transform;
            Make<TileNumber>("Number", piece).gameObject.AddComponent<TextMeshProUGUI>();
            Timer timer = Make<Timer>("Timer");
            Set(timer, ("timerText", Make<TextMeshProUGUI>("Time", timer.transform)));
            GameManager1 manager = Make<GameManager1>("GameManager");
            Set(manager, ("mainCamera", camera), ("gameTransform", board), ("piecePrefab", piece), ("timer", timer), ("tileMaterial", new Material()), ("tileTextureDef", new Texture2D(300, 300)), ("size", 3), ("gap", 0.02f));
            roots.AddRange(new[] { camera.gameObject, board.gameObject, timer.gameObject, manager.gameObject, Make<GameMenu>("GameMenu").gameObject });
        }
        else if (name == "SettingsScene")
        {
            SettingsManager settings = Make<SettingsManager>("Settings");
            Transform root = settings.transform;
            settings.boardSizeInputField = Make<TMP_InputField>("Board size", root);
            settings.selectBoardImageButton = Make<Button>("Image button", root);
            Make<TextMeshProUGUI>("Image", settings.selectBoardImageButton.transform);
            settings.ResetImageButton = Make<Button>("Reset button", root);
            Make<TextMeshProUGUI>("Reset", settings.ResetImageButton.transform).text = "Reset image";
            settings.imageNameLabel = Make<TextMeshProUGUI>("Image name", root);
            settings.numbersToggle = Make<Toggle>("Numbers", root);
            // Wired here as the scene would wire it; the stub Toggle calls it only when isOn
            // actually changes.
            settings.numbersToggle.onValueChanged.AddListener(on => settings.OnToggleNumbersChanged());
            settings.Image = Make<SpriteRenderer>("Preview", root).transform;
            settings.gameBoardMaterial = new Material();
            roots.Add(settings.gameObject);
        }
        else if (name == "BestTimesScene")
        {
            ScoresManager scores = Make<ScoresManager>("Best times");
            // One label per board size from 2 to 10, set in the fields BS2 to BS10 and named by
            // its size.
            for (int size = 2; size <= 10; size++)
                Set(scores, ($"BS{size}", Make<TextMeshProUGUI>($"{size}", scores.transform)));
            roots.Add(scores.gameObject);
        }
        // Every root gets Awake before any gets Start, so a Start can rely on the whole scene
        // being awake; inactive roots are skipped.
        foreach (GameObject root in roots)
            root.BroadcastMessage("Awake");
        foreach (GameObject root in roots)
            root.BroadcastMessage("Start");
    }

    T Find<T>()
    {
        return roots.Select(root => root.GetComponent<T>()).FirstOrDefault(found => found != null);
    }

    // Runs one typed command, then one frame, and returns what the screen shows.
    public string Do(string line)
    {
        // At most two parts, the command word and the rest, so an empty line gives the word "" and
        // just runs a frame.
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        SettingsManager settings = Find<SettingsManager>();
        string[] slot = rest.Split(' ');
        // A click needs the board and exactly two integers; numbers out of range still give a
        // point, only off the board, and a malformed click does nothing but run the frame.
        if (words[0] == "click" && board != null && slot.Length == 2 && int.TryParse(slot[0], out int row) && int.TryParse(slot[1], out int col))
        {
            // The slot's centre on the board, which spans -1..1 with row 0 at the top.
            int size = Size();
            // For size 3, row 0 and column 2 give x = -1 + 5/3 = 0.67 and y = 1 - 1/3 = 0.67; the
            // stub camera takes this screen point as the world point.
            Input.mousePosition = new Vector3(-1 + (2 * col + 1f) / size, 1 - (2 * row + 1f) / size, 0);
            Input.mouseButtonDown = true;
        }
        else if (words[0] == "size" && settings != null)
        {
            settings.boardSizeInputField.text = rest;
            settings.OnBoardSizeChanged();
        }
        else if (words[0] == "numbers" && settings != null && settings.numbersToggle.interactable)
        {
            // A disabled toggle ignores this command; any word but on turns it off, and setting
            // the value it already has calls no listener.
            settings.numbersToggle.isOn = rest == "on";
        }
        else if (buttons.Contains(words[0]))
        {
            MonoBehaviour target = Pressed(words[0]);
            // With no behaviour in the scene defining the method, target is null and the press
            // does nothing.
            target?.GetType().GetMethod(words[0]).Invoke(target, null);
        }
        foreach (GameObject root in roots.ToArray())
            root.BroadcastMessage("Update");
        Input.mouseButtonDown = false;
        if (nextScene != null)
        {
            string name = nextScene;
            // Cleared before loading, so a LoadScene made while the new scene wakes or starts is
            // kept for the next frame.
            nextScene = null;
            Load(name);
        }
        return Screen();
    }

    // The scene's behaviour whose button calls that method.
    MonoBehaviour Pressed(string button)
    {
        return roots.Select(root => root.GetComponent<MonoBehaviour>()).FirstOrDefault(behaviour => behaviour?.GetType().GetMethod(button) != null);
    }

    int Size()
    {
        return (int)Math.Round(Math.Sqrt(board.childCount));
    }

    public string Screen()
    {
        StringBuilder screen = new StringBuilder($"[{sceneName}]\n");
        foreach (GameObject root in roots)
            Show(root.transform, screen);
        string[] pressable = buttons.Where(button => Pressed(button) != null).ToArray();
        return screen.AppendLine($"buttons: {string.Join(" ", pressable)}").ToString();
    }

    void Show(Transform shown, StringBuilder screen)
    {
        if (!shown.gameObject.activeSelf)
            return;
        if (shown == board)
        {
            screen.Append(Grid());
            return;
        }
        string text = shown.GetComponent<TextMeshProUGUI>()?.text ?? shown.GetComponent<TMP_InputField>()?.text;
        Toggle toggle = shown.GetComponent<Toggle>();
        Sprite sprite = shown.GetComponent<SpriteRenderer>()?.sprite;
        if (text != null)
            screen.AppendLine($"{shown.name}: {text}");
        if (toggle != null)
            screen.AppendLine($"{shown.name}: {(toggle.isOn ? "on" : "off")}{(toggle.interactable ? "" : " (disabled)")}");
        if (sprite != null)
            screen.AppendLine($"{shown.name}: {sprite.texture.width}x{sprite.texture.height} image");
        for (int i = 0; i < shown.childCount; i++)
            Show(shown.GetChild(i), screen);
    }

    // The board as rows of slots, read from the pieces' positions: a tile's number, or where its
    // sprite starts in the image when it has none; the hole is blank.
    public string Grid()
    {
        int size = Size();
        // Half a slot's span, since the board's 2 units hold size slots: for size 3 a piece at y =
        // 2/3 gives row (1 - 1/3 - 2/3) / (2/3) = 0, and one at x = 0 gives column (0 + 1 - 1/3) /
        // (2/3) = 1.
        float width = 1f / size;
        string[,] cells = new string[size, size];
        int cellWidth = 1;
        for (int i = 0; i < board.childCount; i++)
        {
            Transform piece = board.GetChild(i);
            // The inactive piece is the hidden tile, so its slot stays null and prints blank.
            if (!piece.gameObject.activeSelf)
                continue;
            string number = piece.GetComponentInChildren<TextMeshProUGUI>().text;
            Rect rect = piece.GetComponent<SpriteRenderer>().sprite.rect;
            string label = string.IsNullOrEmpty(number) ? $"{rect.x},{rect.y}" : number;
            int row = (int)Math.Round((1 - width - piece.localPosition.y) / (2 * width));
            int col = (int)Math.Round((piece.localPosition.x + 1 - width) / (2 * width));
            cells[row, col] = label;
            // Each cell is padded to the widest label plus one, so all rows have one length, which
            // the tests use to cut rows back into cells.
            cellWidth = Math.Max(cellWidth, label.Length);
        }
        StringBuilder grid = new StringBuilder();
        for (int row = 0; row < size; row++)
        {
            for (int col = 0; col < size; col++)
                grid.Append((cells[row, col] ?? "").PadLeft(cellWidth + 1));
            grid.AppendLine();
        }
        return grid.ToString();
    }
}
