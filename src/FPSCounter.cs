/*
 * Measures average frames per second between a start and an end call on one lazily created shared
 * instance, using real time rather than scaled game time. StartFPSMeasurement must run first to
 * set the baseline.
 */
using UnityEngine;

public class FPSCounter
{
    private static FPSCounter m_Singleton = null;

    private float startTime;
    private int startFrame;

    public static FPSCounter Instance()
    {
        if (m_Singleton == null)
        {
            m_Singleton = new FPSCounter();
        }
        return m_Singleton;
    }

    public void StartFPSMeasurement()
    {
        startTime = Time.realtimeSinceStartup;
        startFrame = Time.frameCount;
    }

    public float EndFPSMeasurement()
    {
        float seconds = Time.realtimeSinceStartup - startTime;
        // Zero elapsed time returns 0 instead of dividing; e.g. 120 frames over 2 s gives 60.
        return (seconds > 0f) ? (Time.frameCount - startFrame) / seconds : 0f;
    }

    public void ReportFPSMeasurement(float fps)
    {
        Debug.Log("Round average FPS: " + fps.ToString("0.0"));
    }
}
