/*
 * Runs the title scene's loading step. SetState packs the local player's name, avatar and opponent
 * style and hands them to the scene state machine. Startup then sets up the opponent and starts a
 * screen fade. RunUpdate polls each frame until the fade is done, then shuts the state down and
 * loads the gameplay scene with network sync once. Online play takes the opponent's name and
 * avatar from the remote parameters, while offline play picks a bot or AI opponent locally.
 */
using UnityEngine;

using Pelsatia;

public class LoadingState : StateBase<TitleSceneState>
{
    TitleSceneController m_sceneController;
    /// <summary>
    /// Set once the gameplay load has been requested, so later frames do not request it again;
    /// Startup clears it on each entry.
    /// </summary>
    bool m_loadStart;

    public LoadingState(TitleSceneController sceneController, TitleSceneState identifier)
        : base(sceneController.interfaces, sceneController, identifier)
    {
        m_sceneController = sceneController;
    }

    public void SetState(GameOpponent.Style opponentStyle)
    {
        Parameters parms = new Parameters();
        parms.AddString( "playerName",   AccountManager.instance.GetHydraUniqueName(false) );
        parms.AddString( "playerAvatar", AccountManager.instance.avatarId );
        parms.Add( "opponentStyle", opponentStyle );

        scene.state.SetState(GetIdentifier(), parms);
    }

    /// <summary>
    /// With the connection disabled there is no peer to synchronise with, so this state does not
    /// hold for a remote command.
    /// </summary>
    public override bool SkipSync()
    {
        return interfaces.connect.disabled;
    }

    public override void Startup(Parameters localParameters, Parameters remoteParameters)
    {
		NetworkHydra.UnregisterHandledRematchInvite();

		GameOpponent.Style opponentStyle;
        // A missing key falls back to AI, which matches the offline branch below.
        localParameters.GetEnum("opponentStyle", out opponentStyle, GameOpponent.Style.AI);

        m_sceneController.StartFade();

        if (!interfaces.connect.disabled)
        {
            if (opponentStyle != GameOpponent.Style.NETWORK)
            {
                Debug.LogError("LoadingState|Startup|Expecting network style: " + opponentStyle);
            }

            string playerName;
            // remoteParameters use the same keys SetState writes, so here they give the opponent's
            // name and avatar, with placeholders when a key is absent.
            remoteParameters.GetString("playerName", out playerName, "<Anonymous>");
            
            string playerAvatar;
            remoteParameters.GetString("playerAvatar", out playerAvatar, string.Empty);

            interfaces.core.SetNetworkOpponent(playerName, playerAvatar);

            PanelManager.instance.Disable();
        }
        else
        {
            if (opponentStyle == GameOpponent.Style.NETWORK_BOT)
            {
                // An INVITE invitation state selects the rematch bot; any other state gets a
                // random bot.
                if (RematchManager.invitationState == InvitationState.INVITE)
                {
                    interfaces.core.SetRematchBotOpponent();
                }
                else
                {
                    interfaces.core.SetRandomBotOpponent();
                }

                PanelManager.instance.Disable();
            }
            else
            {
                if (opponentStyle != GameOpponent.Style.AI)
                {
                    Debug.LogError("LoadingState|Startup|Expecting AI style: " + opponentStyle);
                }

                interfaces.core.SetRandomAiOpponent();
            }
        }

        m_loadStart = false;
    }

    public override void RunGui()
    {
    }

    public override void HideUI()
    {
    }

    public override void RunUpdate(float deltaTime)
    {
        if (m_sceneController.IsFadeFinished() && m_loadStart == false)
        {
            m_loadStart = true;

            RematchManager.invitationState = InvitationState.NONE;

            scene.state.ShutdownState();
            PanelManager.instance.CleanUp();

            interfaces.load.LoadNextScene((int)SceneIdentifiers.GAME_PLAY_SCENE, 
                                          new Parameters(),
                                          LoadSyncMode.NET_SYNC); 
        }
    }

    public override void Shutdown()
    {
    }
}
