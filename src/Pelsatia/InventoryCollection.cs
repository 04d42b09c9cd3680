/*
 * Shared UI enums for screen aspect ratios, dynamic layout properties and input actions, and for
 * how panels are activated, deactivated, enabled and disabled.
 */
namespace Pelsatia
{
	public enum AspectRatio
	{
		DEFAULT		= 0,
		
		/// <summary>
		/// Each landscape value leaves 1 and each portrait value leaves 2 in its low two bits, as
		/// in 33 = 32 + 1 and 162 = 160 + 2.
		/// </summary>
		LANDSCAPE		= 1,
		LANDSCAPE_16_9	= 33,
		LANDSCAPE_16_10	= 49,
		LANDSCAPE_3_2	= 65,
		LANDSCAPE_4_3	= 97,

		PORTRAIT		= 2,
		PORTRAIT_3_4	= 162,
		PORTRAIT_2_3	= 194,
		PORTRAIT_10_16	= 210,
		PORTRAIT_9_16	= 226,

		ORIENTATION		= 3,	// mask of the low two bits: LANDSCAPE or PORTRAIT
	}

	public enum DynamicUiControllerProperty
	{
		NONE			= 0,

		POSITION		= 1,
		ROTATION		= 2,
		SCALE			= 3,
		Z_INDEX			= 4,
		Z_SCALE			= 5,
		
		ANCHOR			= 50,
		MAX_WIDTH		= 100,
		SCALE_LIMIT		= 110,
	}

	public enum InputAction
	{
		NONE		= 0,
		NEXT		= 1,
		PREVIOUS	= 2,
		UP			= 3,
		DOWN		= 4,
		SELECT		= 5,
		BACK		= 6,
		UNUSED		= 7,
		DRAW		= 8,
		PRIMARY		= 9,
		SECONDARY	= 10,
		START		= 11
	}

	public enum PanelActivation
	{
		ACTIVATE,
		REACTIVATE,
		PUSH = ACTIVATE, FORWARD = ACTIVATE, INITIAL = ACTIVATE,	// the first activation, as the panel is pushed
	}

	public enum PanelDeactivation
	{
		DEACTIVATE,
		DESTROY,
		SHUTDOWN = DESTROY,	// the panel closes for good
	}

	public enum PanelDisabling
	{
		DISABLE,
		DESTROY,
		PARENT
	}

	public enum PanelEnabling
	{
		ENABLE,
		REENABLE,
		PARENT
	}
}
