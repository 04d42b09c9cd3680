// Stand-in for NGUI's UITexture: a widget that shows a whole texture (UIWidget.mainTexture).
public class UITexture : UIWidget
{
}
