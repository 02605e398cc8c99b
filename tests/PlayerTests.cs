/*
 * Drives the console Player end to end: each test builds one on a prefs file in its own temporary
 * folder, types commands through Do and checks the printed screens and the stored PlayerPrefs.
 * Because PlayerPrefs, Input and the scene loader are static, the tests run one at a time, and
 * Dispose deletes the folder after each. Helpers cut Grid's text back into cells, find the blank
 * slot, feed a path to the load dialog through the console, and solve a 2 x 2 board by walking the
 * hole round its four slots.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using Xunit;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayerTests : IDisposable
{
    // A 4 x 2 and a 2 x 2 PNG.
    static readonly byte[] widePng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAYAAAB/qH1jAAAAIElEQVR42mNgYGD4bwPEFUC8BYgZGFKAAkBcAcRbgBgAtF4MWQxMVH8AAAAASUVORK5CYII=");
    static readonly byte[] squarePng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAYAAABytg0kAAAAEElEQVR42mNgYPj/H4KhDAA/0gf5XBPgQgAAAABJRU5ErkJggg==");
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory().FullName;

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    // Each test starts from its own empty prefs.
    Player Start()
    {
        // PlayerPrefs.Load clears the values, so tests set prefs after this call, not before.
        return new Player(Path.Combine(folder, "prefs"));
    }

    string File(string name, byte[] data)
    {
        string path = Path.Combine(folder, name);
        System.IO.File.WriteAllBytes(path, data);
        return path;
    }

    // The settings' load dialog reads its path from the console.
    static string Pick(Player player, string path)
    {
        // The stub dialog reads one line from the console; an empty path makes that line empty,
        // which cancels.
        Console.SetIn(new StringReader(path + "\n"));
        return player.Do("OnSelectBoardImage");
    }

    static string[][] Cells(Player player)
    {
        string[] rows = player.Grid().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        // Every cell has the same padded width, so the row length over the row count gives it: " 1
        // 2" on a 2 x 2 board gives 4 / 2 = 2.
        int width = rows[0].Length / rows.Length;
        // Trimming strips the padding, so the hole's cell becomes "".
        return rows.Select(row => Enumerable.Range(0, rows.Length).Select(col => row.Substring(col * width, width).Trim()).ToArray()).ToArray();
    }

    // The blank slot, or null once the last tile shows.
    static int[] Hole(Player player)
    {
        string[][] cells = Cells(player);
        for (int row = 0; row < cells.Length; row++)
            for (int col = 0; col < cells.Length; col++)
                if (cells[row][col] == "")
                    return new[] { row, col };
        return null;
    }

    // Clicks round the hole of a 2 x 2 board in one direction: within 12 clicks it is solved.
    static void Win(Player player)
    {
        int[][] ring = { new[] { 0, 0 }, new[] { 0, 1 }, new[] { 1, 1 }, new[] { 1, 0 } };
        int[] hole;
        for (int clicks = 0; clicks < 12 && (hole = Hole(player)) != null; clicks++)
        {
            // The slot after the hole's in ring order: a hole at (1, 1), index 2, gives a click on
            // (1, 0), whose tile slides in and moves the hole one step on.
            int[] next = ring[(Array.FindIndex(ring, slot => slot.SequenceEqual(hole)) + 1) % 4];
            player.Do($"click {next[0]} {next[1]}");
        }
    }

    [Fact]
    public void MenuButtonsOpenTheirScenesAndQuitEndsTheRun()
    {
        Player player = Start();
        foreach ((string button, string scene) in new[] { ("PlayGame", "GameScene"), ("OpenSettings", "SettingsScene"), ("OpenScores", "BestTimesScene") })
        {
            // The new scene is built within the same Do, so its screen is the one returned.
            Assert.StartsWith($"[{scene}]", player.Do(button));
            Assert.StartsWith("[MenuScene]", player.Do("BackButton"));
        }
        player.Do("QuitGame");
        Assert.True(player.quit);
    }

    [Fact]
    public void SolvedBoardStopsTheTimerShowsTheLastTileAndSavesTheTime()
    {
        Player player = Start();
        // Set after Start and before PlayGame, so the game scene reads a 2 x 2 board.
        PlayerPrefs.SetInt("BoardSize", 2);
        Assert.Contains("Time: Your Time:\n00:00:00", player.Do("PlayGame"));
        Win(player);
        Assert.Null(Hole(player));
        string screen = player.Do("");
        // Two screens 50 ms apart that match show the timer has stopped.
        Thread.Sleep(50);
        Assert.Equal(screen, player.Do(""));
        // Any stored value other than the default means the time was saved.
        Assert.NotEqual(float.MaxValue, PlayerPrefs.GetFloat("BestTime_2", float.MaxValue));
    }

    [Fact]
    public void SizeAndImageChosenInSettingsAreWhatTheGameUses()
    {
        Player player = Start();
        player.Do("OpenSettings");
        player.Do("size 2");
        string screen = Pick(player, File("square.png", squarePng));
        Assert.Contains("Image: Image On\nReset: Reset image\nNumbers: on\nPreview: 2x2 image", screen);
        player.Do("numbers off");
        player.Do("BackButton");
        // 2 x 2 tiles of the 2 x 2 image, each one pixel from (0, 0) at the bottom left; the
        // bottom right one is hidden.
        screen = player.Do("PlayGame");
        Assert.True(new[] { "0,1", "1,1", "0,0" }.All(start => screen.Contains(start)) && !screen.Contains("1,0"), screen);
        player.Do("BackButton");
        Assert.Contains("Numbers: off\nPreview: 2x2 image", player.Do("OpenSettings"));
        screen = player.Do("OnResetImage");
        // Resetting the image clears the label and forces numbers on with the toggle disabled.
        Assert.Contains("Image: No image\nNumbers: on (disabled)\nbuttons", screen);
        Assert.Equal("", PlayerPrefs.GetString("TexturePath", ""));
    }

    [Fact]
    public void BestTimesAreListedAndReset()
    {
        Player player = Start();
        PlayerPrefs.SetFloat("BestTime_4", 75.25f);
        string screen = player.Do("OpenScores");
        // 75.25 seconds prints as 01:15:25: one minute, 15 seconds and 25 hundredths.
        Assert.Contains("4: 4x4 -> 01:15:25", screen);
        Assert.Contains("5: 5x5 -> not beaten yet", screen);
        Assert.Contains("4: 4x4 -> not beaten yet", player.Do("ResetTimes"));
    }

    [Fact]
    public void SettingsAndBestTimesSurviveARestart()
    {
        Player player = Start();
        player.Do("OpenSettings");
        player.Do("size 5");
        PlayerPrefs.SetFloat("BestTime_3", 75.25f);
        player.Do("BackButton");
        // QuitGame saves the prefs, the directly set best time included, to the file the next
        // Player reads.
        player.Do("QuitGame");
        player = Start();
        Assert.Contains("Board size: 5", player.Do("OpenSettings"));
        player.Do("BackButton");
        Assert.Contains("3: 3x3 -> 01:15:25", player.Do("OpenScores"));
    }

    [Fact]
    public void BoardSizeIsClampedTo2And10AndTextThatIsNoNumberIgnored()
    {
        Player player = Start();
        player.Do("OpenSettings");
        // 1 is raised to the lower bound 2 and 11 lowered to 10, both stored; "ten" below parses
        // as no number and leaves 10.
        Assert.Contains("Board size: 2\n", player.Do("size 1"));
        Assert.Equal(2, PlayerPrefs.GetInt("BoardSize", 0));
        Assert.Contains("Board size: 10\n", player.Do("size 11"));
        player.Do("size ten");
        Assert.Equal(10, PlayerPrefs.GetInt("BoardSize", 0));
    }

    [Fact]
    public void OnlyAClickOnTheBoardStartsTheTimer()
    {
        Player player = Start();
        player.Do("PlayGame");
        // Row 3 of a 3 x 3 board maps to y = 1 - 7/3 = -1.33, below the board, so the timer stays
        // at zero.
        player.Do("click 3 0");
        Thread.Sleep(50);
        Assert.Contains("00:00:00", player.Do(""));
        player.Do("click 0 0");
        Thread.Sleep(50);
        Assert.DoesNotContain("00:00:00", player.Do(""));
        // The engine may start a timer after its board's Start, well after the launch.
        Timer timer = new GameObject("Timer").AddComponent<Timer>();
        TextMeshProUGUI text = timer.gameObject.AddComponent<TextMeshProUGUI>();
        Player.Set(timer, ("timerText", text));
        // Start is broadcast by hand, outside any scene, and must still show the zero time.
        timer.gameObject.BroadcastMessage("Start");
        Assert.Equal("Your Time:\n00:00:00", text.text);
    }

    [Fact]
    public void AClickOnTheBoardSlidesTilesOnlyInTheHolesRowOrColumn()
    {
        Player player = Start();
        player.Do("PlayGame");
        int[] hole = Hole(player);
        player.Do($"click {hole[0]} {hole[1]}");
        string[][] before = Cells(player);
        // Diagonal to the hole, so in neither its row nor its column; the next click is above the
        // board.
        player.Do($"click {(hole[0] + 1) % 3} {(hole[1] + 1) % 3}");
        player.Do($"click -1 {hole[1]}");
        Assert.Equal(before, Cells(player));
        // The row's end away from the hole: column 0 gives 2, and columns 1 or 2 give 0.
        int far = hole[1] == 0 ? 2 : 0;
        int step = far > hole[1] ? 1 : -1;
        player.Do($"click {hole[0]} {far}");
        string[] row = Cells(player)[hole[0]];
        // Each tile between the hole and the clicked slot moved one step toward the hole, and the
        // clicked slot is now blank.
        for (int col = hole[1]; col != far; col += step)
            Assert.Equal(before[hole[0]][col + step], row[col]);
        Assert.Equal("", row[far]);
    }

    [Fact]
    public void ASlowerWinKeepsTheOldBestTime()
    {
        Player player = Start();
        PlayerPrefs.SetInt("BoardSize", 2);
        // A best time of 0 can't be beaten, so the win must leave it.
        PlayerPrefs.SetFloat("BestTime_2", 0f);
        player.Do("PlayGame");
        Win(player);
        Assert.Null(Hole(player));
        Assert.Equal(0f, PlayerPrefs.GetFloat("BestTime_2", float.MaxValue));
    }

    [Fact]
    public void ACancelledOrRefusedDialogChangesNothing()
    {
        Player player = Start();
        string screen = player.Do("OpenSettings");
        // A cancel, an executable, a missing file and a text file all leave the screen as it was.
        foreach (string path in new[] { "", File("game.exe", squarePng), Path.Combine(folder, "gone.png"), File("notes.txt", squarePng) })
            Assert.Equal(screen, Pick(player, path));
        Assert.Equal("", PlayerPrefs.GetString("TexturePath", ""));
    }

    [Fact]
    public void AStoredImageWhoseFileIsGoneCountsAsNoImage()
    {
        Player player = Start();
        PlayerPrefs.SetString("TexturePath", Path.Combine(folder, "gone.png"));
        PlayerPrefs.SetInt("BoardSize", 2);
        PlayerPrefs.SetInt("ShowNumbers", 0);
        // The default texture is 300 x 300, so the top right tile starts at (150, 150).
        Assert.Contains("150,150", player.Do("PlayGame"));
        player.Do("BackButton");
        Assert.Contains("Image: No image", player.Do("OpenSettings"));
        // Finding the file gone also clears the stored path.
        Assert.Equal("", PlayerPrefs.GetString("TexturePath", ""));
    }

    [Fact]
    public void ANonSquareImageIsCutFromASquareOfItsLargerSide()
    {
        Player player = Start();
        PlayerPrefs.SetString("TexturePath", File("wide.png", widePng));
        PlayerPrefs.SetInt("BoardSize", 2);
        PlayerPrefs.SetInt("ShowNumbers", 0);
        // 4 x 2 stretched to 4 x 4: the top right tile starts at (2, 2).
        Assert.Contains("2,2", player.Do("PlayGame"));
    }

    [Fact]
    public void TheHiddenTileOfA10By10BoardSaysSmile()
    {
        Player player = Start();
        PlayerPrefs.SetInt("BoardSize", 10);
        player.Do("PlayGame");
        // Single also checks that exactly one piece is inactive.
        Transform hidden = Enumerable.Range(0, player.board.childCount).Select(player.board.GetChild).Single(piece => !piece.gameObject.activeSelf);
        Assert.Equal(":)", hidden.GetComponentInChildren<TextMeshProUGUI>().text);
    }
}
