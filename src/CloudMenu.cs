/*
 * Runs the cloud-save menu, which links this device's player to an email address and activation
 * code through NBSync. Start fills the labels from NBSync and Player. The email button either
 * passes an age dialog or goes straight to an on-screen keyboard, and Update polls that keyboard.
 * Finished input is sorted into an email or a code, a loading dialog is shown, and the matching
 * NBSync request is sent on a later frame once that loading dialog is current. The response
 * handlers clear the loading dialog and report the result. A code for a different player is kept
 * in static fields until the user confirms switching to it.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using Tongjin.TongjinSdk;

public class CloudMenu : MonoBehaviour
{
    public Button pCodeBtn;
    public Button pEmailBtn;
    public TextMeshProUGUI pCodeLbl;
    public TextMeshProUGUI pEmailLbl;
    public TextMeshProUGUI pCodeDesc;
    public TextMeshProUGUI pEmailDesc;

    /// <summary>
    /// Opened by ageDlg and polled by Update; it is set back to null once its text is read, so each
    /// entry is handled only once.
    /// </summary>
    private TouchScreenKeyboard keyboard;
    /// <summary>
    /// Static so both the instance and the static code-response paths can hand the pending account
    /// to their player-change handlers.
    /// </summary>
    private static string _tmpPlayer;
    private static string _tmpSalt;
    private static string _tmpEmail;


    /// <summary>
    /// Serves as a marker: Update and every response handler compare the current dialog's body with
    /// this text to tell whether the loading dialog is on top.
    /// </summary>
    private string _loadingDlgMsg = "载入中…";
    /// <summary>
    /// PlayerPrefs key holding the UTC tick count of the last successful activation-email send.
    /// </summary>
    private static string _actEmailPrefKey = "act_email_sent";
    /// <summary>
    /// PlayerPrefs key holding the last submitted address; once present, it also lets
    /// EmailBtnTapped skip the age dialog.
    /// </summary>
    private static string _actEmailAddrKey = "actEmailAddress";

    /// <summary>
    /// The request that Update still has to send; NONE means nothing is pending.
    /// </summary>
    enum blockingReasonType { NONE, SUBMIT_EMAIL, SUBMIT_CODE, UPDATE_REG };
    blockingReasonType blockingReason;
    /// <summary>
    /// Trimmed keyboard input waiting to be submitted; it is cleared after sending.
    /// </summary>
    string blockingStr;


    // Use this for initialization
    void Start()
    {
        // Set playerID label
        pCodeLbl.text = NBSync.playerID;

        // Check to see if an email address is already connected
        if(NBSync.playerRegistered)
        {
            // A registered player with no known email gets the upgrade prompt instead.
            if( Player.playerEmail != null )
                pEmailLbl.text = Player.playerEmail;
            else 
                pEmailLbl.text = "点击升级";
        }
        else {
            // Set the email description to the last time
            if(PlayerPrefs.HasKey(_actEmailAddrKey)) { SwitchEmailDescription(); }
        }
    }

    void Update()
    {
        // Finished keyboard text is classified here, and the request itself is sent by the block
        // below.
        if ( keyboard != null && keyboard.done )
        {
            // This loading dialog is also the gate for sending, because the request goes out only
            // while it is the current dialog.
            NavController.ShowDialog(string.Empty, _loadingDlgMsg, string.Empty, string.Empty, null, null);

            print("用户输入为：" + keyboard.text);
            // Determine if blocking reason is email or player code
            if (keyboard.text.Contains("@"))
            {
                // Any input containing '@' is treated as an email address.
                blockingStr = keyboard.text.Trim();
                blockingReason = blockingReasonType.SUBMIT_EMAIL;
            }
            else {
                blockingStr = keyboard.text.Trim();
                // Letters O and o become zeros, so a typed "k9Oo" is submitted as "k900".
                blockingStr = blockingStr.Replace('O', '0');
                blockingStr = blockingStr.Replace('o', '0');

                blockingReason = blockingReasonType.SUBMIT_CODE;
            }

            // Dropping the keyboard stops the same text from being classified again next frame.
            keyboard = null;
        }

        // If another dialog is current instead of the loading one, the request stays pending on
        // later frames until the loading dialog is shown.
        if (blockingReason != blockingReasonType.NONE && NavController.IsShowingDialog() && NavController.CurrentDialog().bodyLabel.text == _loadingDlgMsg)
        {
            if (blockingReason == blockingReasonType.SUBMIT_EMAIL)
            {
                // The address is saved before the response arrives, so SwitchEmailDescription can
                // read it when HandleRegisterResponse succeeds.
                NBSync.registerEmail(blockingStr, this.HandleRegisterResponse);
                PlayerPrefs.SetString(_actEmailAddrKey, blockingStr);
                // Resetting both fields stops the request from being sent again on the next frame.
                blockingStr = null;
                blockingReason = blockingReasonType.NONE;
            }
            else if (blockingReason == blockingReasonType.SUBMIT_CODE)
            {
                NBSync.registerCode(blockingStr, this.HandleCodeResponse);
                blockingStr = null;
                blockingReason = blockingReasonType.NONE;
            }
            else if (blockingReason == blockingReasonType.UPDATE_REG)
            {
                // Set by EmailBtnTapped for registered players; no input string is involved.
                NBSync.getUpdatePlayerDetails(HandleUpdatePlayer);
                blockingReason = blockingReasonType.NONE;
            }
        }
	
        // Escape, which is also the Android back key, closes the menu.
        if (Input.GetKeyDown(KeyCode.Escape))
    	{
	        CloseTapped();
    	}
    }


    public void EmailBtnTapped()
    {
        if (!NBSync.playerRegistered )
        {
            // A stored address means the age dialog was passed before, so the keyboard opens
            // directly by acting as if the right button was pressed.
            if (PlayerPrefs.HasKey(_actEmailAddrKey))
            {
                this.ageDlg(1, null);
            }
            else
            {
                // The right button, index 1, leads ageDlg to open the keyboard; the left button,
                // index 0, does nothing.
                NavController.ShowDialog(
                    "云服务",
                    "你必须在13岁以上才能使用云服务",
                    "取消",
                    "我在13岁以上",
                    this.ageDlg,
                    null);
            }
        }
        else 
        {
            // A registered player's details are refreshed through the UPDATE_REG path in Update.
            NavController.ShowDialog(string.Empty, _loadingDlgMsg, string.Empty, string.Empty, null, null);
            blockingReason = blockingReasonType.UPDATE_REG;
        }
        Debug.Log("EmailBtnTapped");
    }

    public void CloseTapped()
    {    
        Debug.Log("CloseTapped()");
        // Releases the HUD's reference to this menu and restores its buttons before the object is
        // destroyed.
        Hud.instance.showingMenu = null;
        Hud.instance.HideButtons(false);

        Destroy(this.gameObject);
        Hud.ShowMainMenu();
    }

    void HandleUpdatePlayer(bool success)
    {
        // Only the loading dialog is cleared, so a dialog shown in the meantime stays up.
        if (NavController.IsShowingDialog() && NavController.CurrentDialog().bodyLabel.text == _loadingDlgMsg)
        {
            NavController.ClearCurrentDialog(false);
        }

        if(success)
        {
            // Check to see if an email address is already connected
            if (NBSync.playerRegistered)
            {
                if (Player.playerEmail != null)
                    pEmailLbl.text = Player.playerEmail;
                else
                    pEmailLbl.text = "点击升级";
            }
        }
        else 
        {
            NavController.ShowDialog(string.Empty, "同步数据时发生了错误", string.Empty, "OK", null, null);
        }
    }

    /// <summary>
    /// Method for age-gate dialog
    /// </summary>
    /// <param name="btnIdx">Button index</param>
    /// <param name="dlg">Dialog</param>
    public void ageDlg(int btnIdx, DlgStub dlg)
    {
        // Index 1 is the right button, as raised by DialogController.RightButtonTapped.
        if (btnIdx == 1)
        {
            // Update picks up the result once the keyboard reports done.
            keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.EmailAddress, false, false, false, false);
        }
    }

    public void HandleRegisterResponse(bool success, bool newDevice)
    {
        if (NavController.IsShowingDialog() && NavController.CurrentDialog().bodyLabel.text == _loadingDlgMsg)
        {
            NavController.ClearCurrentDialog(false);
        }

        if (success)
        {
            NavController.ShowDialog(string.Empty, "已经发送了一封激活邮件！请查看你的邮箱获取下一部提示。", string.Empty, "OK", null, null);
            // Ticks count 100-nanosecond steps and are stored as a decimal string.
            PlayerPrefs.SetString(_actEmailPrefKey, System.DateTime.UtcNow.Ticks.ToString());
            // Reads back the address that Update saved just before sending.
            SwitchEmailDescription();
        }
        else
        {
            NavController.ShowDialog(string.Empty, "发送邮件时发生了错误。请稍后重试", string.Empty, "OK", null, null);
        }
    }

    public void HandleCodeResponse(bool success, string playerID, string playerSalt, string playerEmail )
    {
        if (NavController.IsShowingDialog() && NavController.CurrentDialog().bodyLabel.text == _loadingDlgMsg)
        {
            NavController.ClearCurrentDialog(false);
        }

        if (success)
        {
            // A matching ID means the code activated the current player; any other ID belongs to
            // an account already linked elsewhere.
            if (playerID.Equals(Player.playerID))
            {
                NavController.ShowDialog(   "注册完成", 
                    "享受设备同步和数据备份吧！", 
                    string.Empty, "OK", null, null);
                pEmailLbl.text = playerEmail;
            }
            else
            {
                // Held until the user answers the sync dialog; the switch happens only through
                // HandlePlayerChange on the right button.
                _tmpPlayer = playerID;
                _tmpSalt = playerSalt;
                _tmpEmail = playerEmail;
                NavController.ShowDialog(string.Empty,
                    "这个电邮地址已经被用于激活先前设备。你想要将云数据同步至此设备吗？", 
                    "取消", "同步", this.HandlePlayerChange, null);
            }
        }
        else
        {
            NavController.ShowDialog(   "激活错误。", 
                "发出的激活码只能使用一次，有效期为24小时。", 
                string.Empty, "OK", null, null);
        }
    }

    /// <summary>
    /// Static method for when in the FRE.
    /// This is needed, otherwise there's trouble 
    /// calling HandlePlayerChange
    /// </summary>
    /// <param name="success"></param>
    /// <param name="playerID"></param>
    /// <param name="playerSalt"></param>
    /// <param name="playerEmail"></param>
    public static void StaticHandleCodeResponse(bool success, string playerID, string playerSalt, string playerEmail)
    {
        // Follows the same path as HandleCodeResponse but touches no labels and routes
        // confirmation to the static handler, so no menu instance is needed.
        if (success)
        {
            if (playerID.Equals(Player.playerID))
            {
                NavController.ShowDialog(   "注册完成", 
                                            "享受设备同步和数据备份吧！", 
                                            string.Empty, "OK", null, null);
            }
            else
            {
                _tmpPlayer = playerID;
                _tmpSalt = playerSalt;
                _tmpEmail = playerEmail;
                NavController.ShowDialog(string.Empty,
                    "这个电邮地址已经被用于激活先前设备。你想要将云数据同步至此设备吗？", 
                    "取消", "同步", CloudMenu.HandleStaticPlayerChange, null);
            }
        }
        else
        {
            NavController.ShowDialog(   "激活错误。", 
                                        "发出的激活码只能使用一次，有效期为24小时。", 
                                        string.Empty, "OK", null, null);
        }
    }

    public static void HandleStaticPlayerChange(int buttonIdx, DlgStub dlg)
    {
        if (buttonIdx == 1)
        {
            // Uses the account stored by StaticHandleCodeResponse.
            NBSync.switchRegisteredPlayer(_tmpPlayer, _tmpSalt, _tmpEmail, true, true);

            NavController.ShowDialog(   "激活完成。", 
                "享受设备同步和数据备份吧！", 
                string.Empty, "OK", null, null);
        }
    }

    public void HandlePlayerChange(int buttonIdx, DlgStub dlg)
    {
        if (buttonIdx == 1)
        {
            // The labels change to the new account before the switch is made.
            pEmailLbl.text = _tmpEmail;
            pCodeLbl.text = _tmpPlayer;

            NBSync.switchRegisteredPlayer(_tmpPlayer, _tmpSalt, _tmpEmail, true, true);

            NavController.ShowDialog(   "激活完成。", 
                "享受设备同步和数据备份吧！", 
                string.Empty, "OK", null, null);
        }
    }

    /// <summary>
    /// Switches the text for the email description to point to the
    /// address an activation email was last sent to
    /// </summary>
    private void SwitchEmailDescription()
    {
        // GetString returns an empty string for a missing key, so the description is left
        // unchanged in that case.
        string actEmail = PlayerPrefs.GetString(_actEmailAddrKey);

        if (!string.IsNullOrEmpty(actEmail))
        {
            pEmailDesc.text = "输入激活码" + actEmail + "，或者键入新地址。";
        }
    }

}
