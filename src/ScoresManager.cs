/*
 * Shows the saved best time for each board size from 2 to 10 and can delete them all. Labels BS2
 * to BS10 go into an array in size order, so index i stands for size i plus 2; each reads
 * PlayerPrefs under BestTime_ plus the size, the key the game writes.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class ScoresManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI BS2;
    [SerializeField] private TextMeshProUGUI BS3;
    [SerializeField] private TextMeshProUGUI BS4;
    [SerializeField] private TextMeshProUGUI BS5;
    [SerializeField] private TextMeshProUGUI BS6;
    [SerializeField] private TextMeshProUGUI BS7;
    [SerializeField] private TextMeshProUGUI BS8;
    [SerializeField] private TextMeshProUGUI BS9;
    [SerializeField] private TextMeshProUGUI BS10;

    private TextMeshProUGUI[] labels;
    void Start()
    {
        labels = new TextMeshProUGUI[] {BS2, BS3, BS4, BS5, BS6, BS7, BS8, BS9, BS10 };
        
        UpdateAllLabels();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void UpdateAllLabels()
    {
        for (int i=0; i<labels.Length; i++)
        {
            int boardSize = i + 2;
            float bestTime = GetBestTime(boardSize);
            // float.MaxValue is GetBestTime's default, so a size with no stored key shows as not
            // beaten yet.
            string labelText = bestTime != float.MaxValue ? FormatTime(bestTime, boardSize) : FormatNoRecord(boardSize);
            labels[i].text = labelText;
        }
    }

    private string FormatTime(float timeInSeconds, int boardSize)
    {
        // Example: 75.37 seconds gives 1, 15 and 37, shown as 01:15:37.
        int minutes = (int)(timeInSeconds / 60);
        int seconds = (int)(timeInSeconds % 60);
        int hundredths = (int)((timeInSeconds * 100) % 100);
        return $"{boardSize}x{boardSize} -> {minutes:00}:{seconds:00}:{hundredths:00}";
    }

    private string FormatNoRecord(int boardSize)
    {
        return $"{boardSize}x{boardSize} -> not beaten yet";
    }

    private float GetBestTime(int boardSize)
    {
        string key = $"BestTime_{boardSize}";
        return PlayerPrefs.GetFloat(key, float.MaxValue);
    }

    public void BackButton() {
        SceneManager.LoadScene("MenuScene");
    }


    /// <summary>
    /// Deletes the key for every size from 2 to 10, then redraws so each label reads not beaten
    /// yet.
    /// </summary>
    public void ResetTimes()
    {
        for (int i = 0; i < labels.Length; i++)
        {
            int boardSize = i + 2;
            ResetBestTime(boardSize);
        }
        UpdateAllLabels();
    }

    public void ResetBestTime(int boardSize)
    {
        string key = $"BestTime_{boardSize}";
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }
}
