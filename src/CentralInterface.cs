using BellesWar;

// combined core and components interface
public interface CentralInterface
{
	// the local player and opponent configuration
	CoreInterface core		{ get; }
	
	// sound, speech, music, soundtracks, ...
	AudioManager audio	{ get; }
	
	// for flash animation interface to unity
	UniSwfManager swf		{ get; }
	
	// load and networked load synchronization
	LoadInterface load 		{ get; }
	
	// peer connection and configuration
	NetworkConnectInterface connect { get; }
}
