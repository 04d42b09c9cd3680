/*
 * Base of the popups that PanelManager shows above the panel stack (PopupNormal); PanelManager
 * drives them through the PanelLogicBase members.
 */
using Pelsatia;


public abstract class PopupBase : PanelLogicBase
{
}
