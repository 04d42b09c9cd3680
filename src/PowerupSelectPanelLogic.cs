/*
 * Shows the powerup choice panel, filling the primary button with the LAW_MANS_HAND powerup's
 * name, description, icon and owned count. A click either equips the powerup, saves the profile
 * and goes back, or, when none are owned, records which powerup, button and label are involved and
 * starts a store purchase instead. Update then polls the purchase manager each frame; when it
 * reports the purchase equipped, the stored parameters are read back to refresh that button, the
 * state is reset to BASE so the refresh happens once, and the profile is saved.
 */
using UnityEngine;
using Pelsatia;

public class PowerupSelectPanelLogic : PanelLogicBase
{
    private const string WEAPON_1_BUTTON = "PowerupPrimary";
    private const string WEAPON_2_BUTTON = "PowerupSecondary";

    private const float ZERO_VER_TEXT_Y_OFFSET = 0.04f;

    private GameObject m_backBtnPanel = null;
    private UIButton m_weapon1_Button = null;
    private UIButton m_weapon2_Button = null;
    private UILabel m_weapon1Count_Label = null;
    private UILabel m_weapon2Count_Label = null;
    private Parameters m_parameters = null;
    private UIButton m_focusedButton = null;
    private UILabel m_focusedLabel = null;

    public override void Initialize()
    {
        LoadAssetBundleTextures ();

        m_backBtnPanel = Attach("TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);

        m_weapon1_Button = transform.Find(WEAPON_1_BUTTON).GetComponent<UIButton>();
        UIEventListener.Get( m_weapon1_Button.gameObject ).onClick = WeaponClicked;
        // The count label is a child named CountLabel under the button, and the button is found by
        // the same name that WeaponClicked switches on.
        m_weapon1Count_Label = m_weapon1_Button.gameObject.transform.Find( "CountLabel" ).GetComponent<UILabel>();
        SetupPowerupItem( m_weapon1_Button, m_weapon1Count_Label, WeaponPowerup.LAW_MANS_HAND );
    }

    /// <summary>
    /// Refreshes the button and label saved by SetPurchaseSuccessParams, using the powerup stored
    /// under the "powerup" key, so it relies on that method having run before the purchase
    /// finished. If the key is absent or holds NONE, the error is logged and nothing is changed.
    /// </summary>
    private void SetupPowerupItem()
    {
        WeaponPowerup id = WeaponPowerup.NONE;
        m_parameters.GetEnum<WeaponPowerup>( "powerup", out id, WeaponPowerup.NONE );
        if( id == WeaponPowerup.NONE )
        {
            Debug.LogError( "The power up that was purchased had some error, please check this out!" );
            return;
        }

        SetupPowerupItem( m_focusedButton, m_focusedLabel, id );
    }

    private void SetupPowerupItem( UIButton button, UILabel label, WeaponPowerup id )
    {
        NGUITools.SetActive( label.gameObject, true );

        // Each known powerup reads its own profile counter; an unrecognized id logs a warning and
        // keeps the count at 0.
        int count = 0;
        switch( id )
        {
            case WeaponPowerup.DOUBLE_ATTACK:
            {
                count = ProfileManager.instance.GetInt( ProfileEnum.PRIMARY_POWER_UPS );
                break;
            }
            case WeaponPowerup.DOUBLE_DEFEND:
            {
                count = ProfileManager.instance.GetInt( ProfileEnum.SECONDARY_POWER_UPS );
                break;
            }
            case WeaponPowerup.LAW_MANS_HAND:
            {
                count = ProfileManager.instance.GetInt( ProfileEnum.LAW_MANS_HAND );
                break;
            }
            default:
            {
                Debug.LogWarning( "Game does not recognize this powerup, please debug this part." );
                break;
            }
        }

        PowerupWeaponItem item = WeaponItemManager.instance.GetWeaponItem( id );

        // The unlimited-powerups cheat only changes the displayed number to 99; the stored count
        // is left alone.
        if( AppManager.instance.cheats.unlimitedPowerups )
        {
            label.text = "99";
        }
        else
        {
            label.text = count.ToString();
        }

        // Name, description and icon come from the weapon item for this id and fill the Label,
        // LabelDesc and Icon children of the button.
        button.transform.Find( "Label" ).GetComponent<UILabel>().text = item.m_weaponName;
        button.transform.Find( "LabelDesc" ).GetComponent<UILabel>().text = item.m_weaponDescription;

        UITexture texture = button.transform.Find( "Icon" ).GetComponent<UITexture>();
        texture.mainTexture = item.m_loadoutTexture;
    }

    private void WeaponClicked( GameObject sender )
    {
        // Set when the panel must stay open, either because a purchase has started or because the
        // sender is unknown; otherwise the profile is saved and the panel goes back.
        bool bDontDoThis = false;

        string weaponId = string.Empty;
        switch( sender.name )
        {
            case WEAPON_1_BUTTON:
            {
                weaponId = "powerup.lawmanshand.opt1";
                PurchasableItem item = PurchaseManager.instance.GetConsumablePurchasableItem( weaponId );
                if( item != null )
                {
                    int resourceCount = ProfileManager.instance.GetInt( ProfileEnum.PRIMARY_POWER_UPS );
                    if( AppManager.instance.cheats.unlimitedPowerups )
                    {
                        resourceCount = 99;
                    }

                    // With none left and the cheat off, the panel stores what to refresh and
                    // begins buying the consumable instead of equipping.
                    if( resourceCount <= 0 )
                    {
                        SetPurchaseSuccessParams( WeaponPowerup.LAW_MANS_HAND, ProfileEnum.LAW_MANS_HAND, m_weapon1_Button, m_weapon1Count_Label );

                        PurchasePowerupItem( item );
                        bDontDoThis = true;
                    }
                    else
                    {
                        // Owning at least one equips the powerup by writing its enum value to
                        // POWER_UP_ITEM before the save below.
                        ProfileManager.instance.SetInt( ProfileEnum.POWER_UP_ITEM, (int)WeaponPowerup.LAW_MANS_HAND );
                    }
                }
                else
                {
                    Debug.LogError( "The Law Man's Hand powerup item could not be found: " + weaponId );
                    Pelsatia.PanelManager.instance.ShowNormalPopup( "Oops!", "The Law Man's Hand powerup item could not be found: " + weaponId,
                                     PopupButtonType.OK, null );

                }
                break;
            }
            case WEAPON_2_BUTTON:
            {
                break;
            }
            default:
            {
                Debug.LogError( "WeaponClicked for Power-Up has an unknown sender." );
                bDontDoThis = true;
                break;
            }
        }

        if( !bDontDoThis )
        {
            ProfileManager.instance.Save();
            Pelsatia.PanelManager.instance.Back();
        }
    }

    private void PurchasePowerupItem( PurchasableItem powerupItem )
    {
        PurchaseManager.instance.BeginPurchase( powerupItem );
    }

    private void SetPurchaseSuccessParams( WeaponPowerup powerupType, ProfileEnum target, UIButton focusedButton, UILabel focusedLabel )
    {
        // A fresh Parameters object is made on each call, so only the most recent purchase is
        // remembered.
        m_parameters = new Parameters();

        m_parameters.Add<WeaponPowerup>( "powerup", powerupType );
        m_parameters.Add<ProfileEnum>( "target", target );

        m_focusedButton = focusedButton;
        m_focusedLabel = focusedLabel;

    }

    public override void Uninitialize()
    {
        Detach(ref m_backBtnPanel, "TitleScene/BackButtonPanel", UIAnchor.Side.BottomLeft);
    }

    private void Update()
    {
        PurchaseManagerState state = PurchaseManager.instance.GetCurrentState();
        switch( state )
        {
            // The item is refreshed and the state is then reset to BASE; without the reset this
            // case would match again on the next frame and repeat the refresh and the save.
            case PurchaseManagerState.PURCHASE_EQUIPPED:
            {
                SetupPowerupItem();

                PurchaseManager.instance.SetCurrentState( PurchaseManagerState.BASE );
                ProfileManager.instance.Save();
                break;
            }
            default:
            {
                // do nothing
                break;
            }
        }
    }
}
