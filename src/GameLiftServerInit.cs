/*
 * Bootstraps a dedicated server process. AssignPort creates the host session while holding a
 * machine-wide named wait handle, then builds a per-port log file and writes its first line. If
 * the session can't be created, it writes a shared failure log and quits. WriteLog appends only to
 * that per-port file once it exists. OnHealthCheck reports the process healthy while a session
 * exists and either has players or is younger than fifteen minutes. Quitting runs
 * OnApplicationQuit, which logs and closes the current session.
 */
using UnityEngine;

using BR.Multiplayer;
using PrinoNex.UNet;

using System.IO;
using System;
using System.Threading;

public class GameLiftServerInit : Singleton<GameLiftServerInit>
{
    Coroutine m_healthRoutine;
    DateTime m_creationTime;

    [SerializeField]
    int m_listeningPort = 7777;

    bool m_active = true;

    string m_portsFilePath = "ports.txt";
    string m_debugFilePath = "serverlogs/log-";

    public void Init(System.Action<bool> callback = null)
    {
    }

    void AssignPort()
    {
        // The named handle starts signaled and resets automatically. The first process through
        // WaitOne proceeds, and any other process using the same name blocks until one of the Set
        // calls below.
        EventWaitHandle myMutex = new EventWaitHandle(true, EventResetMode.AutoReset, "BUS_RUSH_2_LOCKFILE_PORTS_12094812095");
        if (myMutex.WaitOne())
        {
            {
                try
                {
                    m_listeningPort = 7000;

                    MultiplayerSessionManager.CreateHostSession(
                        m_listeningPort, null);

                    WriteLog(string.Format("HostSession Created on Port: {0}",
                        m_listeningPort.ToString()));
                }
                finally
                {
                    // This runs even if CreateHostSession throws. Both branches signal the handle
                    // before leaving, so a waiting process gets its turn.
                    if (MultiplayerSessionManager.currentSession != null)
                    {
                        MultiplayerSessionManager.currentSession.networkGameInfo.state =
                            NetworkGameState.Initializing;

                        // The requested port is replaced with the port the transport actually
                        // reports.
                        m_listeningPort = UNetwork.current.port;

                        // Example: port 7000 with a tick remainder of 4321 gives
                        // "serverlogs/log-7000-4321.txt".
                        m_debugFilePath += m_listeningPort.ToString() + "-" +
                            (System.DateTime.Now.Ticks % 10000).ToString() + ".txt";

                        // The directory is the text before the last slash, which is "serverlogs"
                        // for the default path.
                        if (!Directory.Exists(m_debugFilePath.Substring(0,
                            m_debugFilePath.LastIndexOf('/'))))
                        {
                            Directory.CreateDirectory(m_debugFilePath.Substring(0,
                                m_debugFilePath.LastIndexOf('/')));
                        }
                        // Creating the file here is what lets WriteLog start appending, since
                        // WriteLog skips paths that don't exist yet.
                        File.WriteAllText(m_debugFilePath, string.Format("{0}: {1}\n",
                            DateTime.Now.ToString(),
                            "Debug Created Successfully\n"));

                        myMutex.Set();
                    }
                    else
                    {
                        // Every failure writes to this one fixed path, and WriteAllText replaces
                        // the previous content each time.
                        string globalLogFileName = "logs/log-global.txt";
                        if (!Directory.Exists(globalLogFileName.Substring(0,
                            globalLogFileName.LastIndexOf('/'))))
                        {
                            Directory.CreateDirectory(globalLogFileName.Substring(0,
                                globalLogFileName.LastIndexOf('/')));
                        }
                        File.WriteAllText(globalLogFileName, string.Format("{0}: {1}\n",
                            DateTime.Now.ToString(),
                            "Couldn't create HostSession!\n"));

                        myMutex.Set();

                        // The handle is signaled before quitting, so the next process isn't kept
                        // waiting on this one.
                        ShutDownServer();
                    }
                }
            }
        }
    }

    public void WriteLog(string logMessage)
    {
        // Until AssignPort succeeds, the path is only the "serverlogs/log-" prefix with no file
        // behind it, so nothing is written.
        if (!string.IsNullOrEmpty(m_debugFilePath))
        {
            if (File.Exists(m_debugFilePath))
            {
                using (StreamWriter file = new StreamWriter(m_debugFilePath, true))
                {
                    // The format already ends in a newline and WriteLine adds another, so entries
                    // are separated by a blank line.
                    file.WriteLine(string.Format("{0}: {1}\n", DateTime.Now.ToString(), logMessage));
                }
            }
        }
    }

    bool OnHealthCheck()
    {
        TimeSpan timeSinceGoingLive = DateTime.Now.Subtract(m_creationTime);
        // Example: a session with 0 players created 20 minutes ago gives 1200 seconds, which is
        // not under 900, so it is unhealthy. With one player it stays healthy at any age.
        bool isHealthy = MultiplayerSessionManager.currentSession != null &&
            (MultiplayerSessionManager.currentSession.playerCount > 0 ||
            timeSinceGoingLive.TotalSeconds < 15 * 60);

        if (!isHealthy)
        {
            WriteLog("Process Not Healthy!!");
            if (MultiplayerSessionManager.currentSession == null)
            {
                WriteLog("CurrentSession is Null!");
            }
            else
            {
                WriteLog(string.Format("PlayerCount is {0}, timeDifference is {1}, creationTime is {2}",
                    MultiplayerSessionManager.currentSession.playerCount,
                    timeSinceGoingLive.ToString(),
                    m_creationTime.ToString()));
            }
        }

        return isHealthy;
    }

    void OnProcessTerminate()
    {
        WriteLog("OnProcessTerminate()");
    }

    public void ShutDownServer()
    {
        WriteLog("ShutDownServer()");
        WriteLog("ShutDownServer Finished OK");
        // Quitting triggers OnApplicationQuit below, which does the session cleanup.
        Application.Quit();
    }

    void OnApplicationQuit()
    {
        WriteLog("OnApplicationQuit()");
        LogCurrentPlayerSessions();
        RemoveCurrentPlayerSessions();
        // The session is closed only after the player sessions have been logged and removed.
        MultiplayerSessionManager.CloseCurrentSession();
    }

    public void RemoveCurrentPlayerSessions()
    {
    }

    public void LogCurrentPlayerSessions()
    {
    }

    public static int GetFirstUnusedPort(int startPort)
    {
        // The start port is returned unchanged, with no probing.
        return startPort;
    }
}
