/*
 * Carries a value for a group edit together with one handler per possible outcome. The outcomes
 * are success, an existing group or member, a timeout, a disconnection, and various membership,
 * capacity, leadership, leave and destroy results. The class has no logic of its own.
 */
using Pelsatia;
using AgoraGames.Hydra;
using AgoraGames.Hydra.Models;
using AgoraGames.Hydra.Core.Net;
using UnityEngine;
using BellesWar;

namespace BellesWar
{
    public class PosseValueEditArgs
    {
        /// <summary>
        /// Every handler is an independent settable property. Nothing here requires any of them to
        /// be assigned.
        /// </summary>
        public string value { get; set; }
        public PosseValueEditHandler onPosseExists { get; set; }
        public PosseValueEditHandler onMemberExists { get; set; }
        public PosseValueEditHandler onTimeout { get ; set; }
        public PosseValueEditHandler onDisconnected { get; set; }
        public PosseValueEditHandler onResultSuccess { get; set; }

        public PosseValueEditHandler onPosseNotFound { get; set; }
        public PosseValueEditHandler onPosseFull { get; set; }
        public PosseValueEditHandler onNotPosseMember { get; set; }
        public PosseValueEditHandler onNotPosseLeader { get; set; }
        public PosseValueEditHandler onPosseLeft { get; set; }
        public PosseValueEditHandler onPosseDestroyed { get; set; }
    }
}
