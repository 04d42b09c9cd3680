/*
 * Starts a match by seeding and creating both players. The server puts an integer seed into its
 * own parameters, and the client reads that seed from the remote side, so both ends build the
 * players from the same seed. Startup stops with an error if the seed is missing or the connection
 * is neither server nor client. Otherwise it builds both load-outs, creates the players, records
 * the load-outs and uses up a life.
 */
using UnityEngine;
using Pelsatia;

public class VersusState : StateBase<GameSceneState>
{
    private const float VERSUS_DELAY = 3.0f;

    private enum VersusStateSprites
    {
        PLAYER_PORTRAIT,
        OPPONENT_PORTRAIT,
        MAX,
    }

    private enum VersusStateLabels
    {
        PLAYER_NAME,
        OPPONENT_NAME,
        MAX,
    }

    private GameSceneController m_sceneController = null;

    //--------------------------------------------------------------------------

    public VersusState(GameSceneController sceneController, GameSceneState identifier)
        : base(sceneController.interfaces, sceneController, identifier)
    {
        m_sceneController = sceneController;
    }

    public void SetAi(WeaponLoadOut loadOut)
    {
        Parameters parameters = new Parameters();
        // The load-out is carried in the same parameters as the seed.
        loadOut.AddLoadOutParameters(parameters);

        // Only the server adds a seed. A client running the AI opponent adds one on the AI side,
        // so the client still finds the seed in the remote parameters.
        if (interfaces.connect.connection == Connection.CLIENT)
        {
            // The seed is the elapsed real time truncated to whole seconds. For example, 12.8
            // seconds gives 12.
            int removePrevent = (int)Time.realtimeSinceStartup;
            parameters.AddInt("seed", removePrevent);
        }

        scene.state.SetStateAi(GetIdentifier(), parameters);
    }

    public void SetState(WeaponLoadOut loadOut)
    {
        Parameters parameters = new Parameters();
        loadOut.AddLoadOutParameters(parameters);

        if (interfaces.connect.connection == Connection.SERVER)
        {
            int removePrevent = (int)Time.realtimeSinceStartup;
            parameters.AddInt("seed", removePrevent);
        }

        scene.state.SetState(GetIdentifier(), parameters);
    }

    public override void Startup(Parameters localParameters, Parameters remoteParameters)
    {
        if (m_stateStartEvent != null)
        {
            m_stateStartEvent(null);
        }

        int seed;
        // The server reads its own seed and the client reads the remote one. Both therefore use
        // the server side's value.
        if (interfaces.connect.connection == Connection.SERVER)
        {
            if (!localParameters.GetInt("seed", out seed, 0))
            {
                m_sceneController.state.SetError("Versus server missing seed: [" + localParameters.ToData() + "]");
                return;
            }
        }
        else if (interfaces.connect.connection == Connection.CLIENT)
        {
            if (!remoteParameters.GetInt("seed", out seed, 0))
            {
                m_sceneController.state.SetError("Versus client missing seed: [" + remoteParameters.ToData() + "]");
                return;
            }
        }
        else
        {
            // Any other connection value is an error and stops before the players are created.
            m_sceneController.state.SetError("Versus: connection: " + interfaces.connect.connection);
            return;
        }

        // create load outs
        WeaponLoadOut localLoadOut  = new WeaponLoadOut(localParameters);
        WeaponLoadOut remoteLoadOut = new WeaponLoadOut(remoteParameters);

        // create players
        m_sceneController.CreatePlayers(seed, localLoadOut, remoteLoadOut);
        interfaces.core.SetGameLoadOuts(localLoadOut, remoteLoadOut);

        // decrement lives
        ConfigManager.instance.DecrementLives();
    }

    public override void Shutdown()
    {
        if (m_stateEndEvent != null)
        {
            m_stateEndEvent(null);
        }
    }

    public override void RunGui()
    {
    }

    public override void RunUpdate(float deltaTime)
    {
    }

    public override void HideUI()
    {
    }

}
