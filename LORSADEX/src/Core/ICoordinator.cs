/*
 * Controls a running player at the top level. Init takes the connection and configuration, and
 * Start, Run and Stop drive the player. The other calls check the server, playlist, triggers and
 * watchdog, report status, take screenshots, upgrade, and restart or shut down. Status exposes the
 * current PLAYER_STATUS, and LayoutChangeEvent announces layout changes.
 */
using System;
using LORSADEX.Configuration;
using LORSADEX.Core.Events;
using LorvoDex.Entities;
using SolriTro.Connection;

namespace LORSADEX.Core
{
    public interface ICoordinator
    {
        void CheckPlayList();

        bool CheckServerEvents();

        void CheckWatchGuard();

        void CreateScreenshot();

        string GetUserToken();

        void Init(bool runAsScreensaver, Connection connection, PlayerConfigurationBase configuration);

        bool IsRun { get; }

        event LayoutChange LayoutChangeEvent;

        bool NewPlayList();

        bool RegisterPlayer();

        void ReportStatus();

        void Restart();

        void RestartComputer();

        void Run();

        void SendStatus(PlayerStatus status);

        void ShutdownComputer();

        void Start();

        PLAYER_STATUS Status { get; }

        void Stop();

        bool UpdatePlayer();

        void UpdateTriggers();

        bool Upgrade();

        void WaitUntil(DateTime dateTime);
    }
}
