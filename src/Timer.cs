/*
 * Shows elapsed time in a TextMeshPro label as minutes, seconds and hundredths, refreshing each
 * frame while running. StartTimer restarts the count from the current Time.time unless already
 * running; GetTime keeps measuring from that start, so the game reads it right after StopTimer.
 */
using TMPro;
using UnityEngine;

public class Timer : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI timerText;
    private float startTime;
    private bool isRunning = false;

    private void Start()
    {
        // Counts from the scene's start, so it reads zero until StartTimer.
        startTime = Time.time;
        UpdateTimer();
    }

    private void Update()
    {
        if (isRunning)
        {
            UpdateTimer();
        }
    }

    public void StartTimer()
    {
        if (!isRunning)
        {
            startTime = Time.time;
            isRunning = true;
        }
    }

    /// <summary>
    /// Stops and shows zero but leaves startTime for StartTimer to set.
    /// </summary>
    public void ResetTimer()
    {
        StopTimer();
        timerText.text = "Your Time:\n00:00:00"; // Resetowanie wyświetlanego czasu
    }

    private void UpdateTimer()
    {
        float currentTime = Time.time - startTime;
        timerText.text = FormatTime(currentTime);
    }

    private string FormatTime(float timeInSeconds)
    {
        int minutes = (int)(timeInSeconds / 60);
        int seconds = (int)(timeInSeconds % 60);
        // Example: 75.37 seconds shows as 01:15:37.
        int hundredths = (int)((timeInSeconds * 100) % 100);

        return $"Your Time:\n{minutes:00}:{seconds:00}:{hundredths:00}";
    }

    public void StopTimer()
    {
        isRunning = false;
    }


    public float GetTime()
    {
        return Time.time - startTime;
    }
}
