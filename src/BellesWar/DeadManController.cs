/*
 * Tracks consecutive hand wins and the local side's dead-man status for a match, as one instance
 * created on first access. Initialize registers IncrementStreak as the hand-wait state's winner
 * callback and UpdateDeadManStatus as the dead-man check state's callback, so the scene's state
 * machine drives both. Status moves from DEACTIVATED to PENDING through SetDeadManPending, then to
 * ACTIVATED or IN_PROGRESS, then to COMPLETED, each step weighing the local status against the
 * status the opponent reports at each check. Initialize must run before IsNextHandDeadMan or
 * UpdateDeadManStatus, because both use the stored scene controller.
 */
using System;
using UnityEngine;

namespace BellesWar
{
    public class DeadManController
    {
        /// <summary>
        /// Streak length at which OpponentReachedStreak reports true; IncrementStreak also starts
        /// counting again from zero once a streak has reached it.
        /// </summary>
        private const int MAX_STREAK = 3;
        private int m_streakCount = 0;
        /// <summary>
        /// Side whose consecutive wins m_streakCount holds; a win by the other side takes over
        /// ownership.
        /// </summary>
        private Player.Who m_streakOwner;

        private DeadManStatus m_deadManStatus = DeadManStatus.DEACTIVATED;
        private GameSceneController m_gameSceneController = null;
        private static DeadManController s_instance;
        /// <summary>
        /// Written only when a pending status is seen: PLAYER if the local status was the pending
        /// one, otherwise OPPONENT.
        /// </summary>
        private Player.Who m_whoActivated;
        private Action m_deadManActivateEvent = null;

        public DeadManStatus deadManStatus
        {
            get
            {
                return m_deadManStatus;
            }
        }

        public Player.Who whoActivate
        {
            get
            {
                return m_whoActivated;
            }
        }

        public static DeadManController instance
        {
            get
            {
                // The instance is reused across matches; Initialize resets streak and status but
                // does not replace the instance.
                if(s_instance == null)
                {
                    s_instance = new DeadManController();
                }
                return s_instance;
            }
        }

        public Player.Who streakOwner
        {
            get
            {
                return m_streakOwner;
            }
        }

        public void Initialize( GameSceneController gameSceneController)
        {
            // Both callbacks are added to the scene's states rather than replacing earlier
            // registrations.
            gameSceneController.handWaitState.RegisterWinnerStartAction(IncrementStreak);
            gameSceneController.deadManCheckState.RegisterDeadManCheckStateAction(UpdateDeadManStatus);
            m_gameSceneController = gameSceneController;
            m_streakCount = 0;
            m_deadManStatus = DeadManStatus.DEACTIVATED;
        }

        public bool OpponentReachedStreak()
        {
            // Example: the opponent wins three hands in a row with status still DEACTIVATED, so
            // the count is 3 and this returns true; any streak owned by the local player returns
            // false.
            if (m_streakCount >= MAX_STREAK && m_deadManStatus == DeadManStatus.DEACTIVATED && m_streakOwner == Player.Who.OPPONENT)
                return true;
            return false;
        }

        public bool IsNextHandDeadMan()
        {
            return m_gameSceneController.player.isOutOfHands && m_deadManStatus == DeadManStatus.ACTIVATED;
        }

        public void RegisterDeadManActivateEvent( Action evt )
        {
            m_deadManActivateEvent += evt;
        }

        public void UnregisterDeadManActivateEvent( Action evt)
        {
            m_deadManActivateEvent -= evt;
        }

        public void SetDeadManPending()
        {
            m_deadManStatus = DeadManStatus.PENDING;
        }

        /// <summary>
        /// Worked example with increment 1: opponent wins three times, giving count 3; a fourth
        /// opponent win first resets to 0, then adds 1, giving 1. A local win instead switches the
        /// owner and sets the count to its increment.
        /// </summary>
        private void IncrementStreak(Player.Who player, int incrementValue)
        {
            if (m_streakCount >= MAX_STREAK)
            {
                m_streakCount = 0;
            }

            if (m_streakOwner == player)
            {
                m_streakCount += incrementValue;
            }
            else
            {
                m_streakOwner = player;
                m_streakCount = incrementValue;
            }
        }

        private void UpdateDeadManStatus(DeadManStatus opponentStatus)
        {
            // NONE is also the value DeadManCheckState uses when the remote parameter is missing;
            // the status is left unchanged in that case.
            if(m_deadManStatus == DeadManStatus.NONE || opponentStatus == DeadManStatus.NONE)
            {
                Debug.LogError("Someone's Dead Man State is set to NONE!");
                return;
            }

            // A pending status on either side activates dead man for both. The local side wins
            // ties when deciding who activated, and if time is already up the status goes straight
            // to IN_PROGRESS.
            if (m_deadManStatus == DeadManStatus.PENDING || opponentStatus == DeadManStatus.PENDING)
            {
                m_whoActivated = m_deadManStatus == DeadManStatus.PENDING ? Player.Who.PLAYER : Player.Who.OPPONENT;
                if (m_gameSceneController.isTimeUp())
                {
                    m_deadManStatus = DeadManStatus.IN_PROGRESS;
                }
                else
                {
                    m_deadManStatus = DeadManStatus.ACTIVATED;
                }
                // Listeners fire once for each activation transition, after the status has been
                // set.
                if(m_deadManActivateEvent != null)
                {
                    m_deadManActivateEvent();
                }
            }
            else if (m_deadManStatus == DeadManStatus.ACTIVATED && m_gameSceneController.isTimeUp())
            {
                // Once activated, time running out moves the status to IN_PROGRESS and resets the
                // local player's weapons.
                m_deadManStatus = DeadManStatus.IN_PROGRESS;
                m_gameSceneController.player.ResetWeapons();
            }
            else if ( m_deadManStatus == DeadManStatus.IN_PROGRESS && opponentStatus == DeadManStatus.IN_PROGRESS)
            {
                // COMPLETED is reached only when the opponent also reports IN_PROGRESS.
                m_deadManStatus = DeadManStatus.COMPLETED;
            }
        }
    }
}
