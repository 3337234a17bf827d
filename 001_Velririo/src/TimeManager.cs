/*
 * Estimates the server clock from periodic time requests. Update asks NetworkManager for the
 * server time every m_period seconds: 0.5 s until 20 samples exist, then 30 s. NetworkManager
 * passes each reply to Synchronize. Synchronize measures the round trip from frame time, folds it
 * into a median-pruned average ping, and stores the server time plus half that ping together with
 * the local time it was taken. NetworkTime extrapolates from that pair. Init must run first, which
 * NetworkManager.Initialize does.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TimeManager : MonoBehaviour {
  private static System.DateTime m_initialTime = new System.DateTime(1970, 1, 1);

  private readonly float PERIOD = 30.0f;
  private readonly float INITIALIZE_PERIOD = 0.5f;

  private float m_period;

  private static TimeManager m_instance;
  private double m_lastServerTime;
  private long m_lastLocalTime;
  private float m_timeBeforeSync;
  /// <summary>
  /// Starts at float.MaxValue so the first Update after Init sends a request at once.
  /// </summary>
  private float m_lastRequestTime = float.MaxValue;
  private bool m_running;
  private double m_averagePing;
  private readonly int m_averagePingCount = 20;
  private int m_pingCount;
  private double[] m_pingValues;
  private int m_pingValueIndex;

  public static TimeManager Instance {
    get { return m_instance; }
  }

  public static long LocalTime {
    // Milliseconds since the Unix epoch in UTC, read from the system clock.
    get { return (long)(System.DateTime.UtcNow - m_initialTime).TotalMilliseconds; }
  }

  void Awake() {
    if (m_instance == null) {
      m_instance = this;
    } else if (m_instance != this) {
      Destroy(this.gameObject);
    }

    DontDestroyOnLoad(transform.gameObject);
  }

  public void Init() {
    m_pingValues = new double[m_averagePingCount];
    m_pingCount = 0;
    m_pingValueIndex = 0;
    m_running = true;
    m_period = INITIALIZE_PERIOD;
  }

  public void Reset() {
    Init();
  }

  // Update is called once per frame
  private void Update() {
    if (!m_running) {
      return;
    }

    if (m_lastRequestTime > m_period) {
      m_lastRequestTime = 0.0f;
      m_timeBeforeSync = Time.time;
      NetworkManager.Instance.TimeSyncRequest();
    } else {
      m_lastRequestTime += Time.deltaTime;
    }
  }

  public static long CurrentTime {
    get {
      if (Instance == null) {
        return LocalTime;
      }
      return Instance.NetworkTime;
    }
  }

  public long NetworkTime {
    get {
      // Extrapolates from the last sync. Example: server 5000 ms plus 40 ms latency stored at
      // local 1000; at local 1300 this gives 5340. Before any sync both fields are 0 and this
      // equals LocalTime.
      return (long)(LocalTime - m_lastLocalTime + m_lastServerTime);
    }
  }

  public double AveragePing { get { return m_averagePing; } }

  public void Synchronize(long timeValue) {
    Debug.Log("TimeManager: Synchronize");
    // Round trip in milliseconds between the latest request and this reply, measured with frame
    // time, so its resolution is one frame.
    double ping = (Time.time - m_timeBeforeSync) * 1000.0f;
    CalculateAveragePing(ping);

    double latency = m_averagePing / 2.0;
    m_lastServerTime = timeValue + latency;
    m_lastLocalTime = LocalTime;

    // Once 20 samples have been collected, the request period moves from 0.5 s to 30 s.
    if (m_pingCount >= m_averagePingCount) {
      m_period = PERIOD;
    }
  }

  private void CalculateAveragePing(double ping) {
    m_pingValues[m_pingValueIndex++] = ping;
    if (m_pingValueIndex >= m_averagePingCount) {
      m_pingValueIndex = 0;
    }

    if (m_pingCount < m_averagePingCount) {
      ++m_pingCount;
    }

    // Only the samples stored so far count; until 20 are in they fill the first slots. Sorting a
    // copy keeps the ring buffer order.
    double[] deltas = new double[m_pingCount];
    System.Array.Copy(m_pingValues, deltas, m_pingCount);
    System.Array.Sort(deltas);
    double median = DetermineMedianPing(deltas);

    // Example: sorted pings 40, 50, 60, 200 give median 55 and limit 82.5. The 200 is dropped and
    // the average is 50.
    float threshold = 1.5f;
    double[] prunedPings = PruneOutliers(deltas, median, threshold);

    m_averagePing = DetermineAveragePing(prunedPings);

    // handle very unlikely case where median is zero (if at least half the samples were 0)
    if (m_averagePing <= 0.0) {
      m_averagePing = ping;
    }
  }

  private static double DetermineMedianPing(double[] deltas) {
    if (deltas == null) {
      throw new System.ArgumentNullException();
    }

    int index;
    if (deltas.Length % 2 == 0) {
      index = (deltas.Length / 2) - 1;
      return (deltas[index] + deltas[index + 1]) / 2;
    }

    index = Mathf.FloorToInt(deltas.Length / 2);
    return deltas[index];
  }

  private static double[] PruneOutliers(double[] deltas, double medianPing, float threshold) {
    if (deltas == null) {
      throw new System.ArgumentNullException();
    }

    double pruneLimit = medianPing * threshold;
    List<double> prunedDeltas = new List<double>();
    for (int i = 0; i < deltas.Length; ++i) {
      // The lower middle sample never exceeds the median, so with a non-negative median at least
      // one sample survives.
      if (deltas[i] <= pruneLimit) {
        prunedDeltas.Add(deltas[i]);
      }
    }

    return prunedDeltas.ToArray();
  }

  private double DetermineAveragePing(double[] deltas) {
    if (deltas == null) {
      throw new System.ArgumentNullException();
    }

    double total = 0;
    for (int i = 0; i < deltas.Length; ++i) {
      total += deltas[i];
    }

    return total / deltas.Length;
  }



}
