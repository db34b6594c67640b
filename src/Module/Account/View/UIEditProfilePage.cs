/*
 * Drives the profile-editing page. Awake reads the current user's name, avatar id and gender from
 * the account manager, shows them and switches on the matching toggles. Two sub-panels let the
 * user pick an avatar or a gender, and their confirm handlers only refresh the preview. Save reads
 * the toggles again, checks the name and the network, and sends the name, country code and gender
 * to the profile service. Both ids are the child index of the chosen toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using Base.TOOL;

namespace Module.Account.View
{
    public class UIEditProfilePage : MonoBehaviour
    {
        Image avatarImage;
        InputField nickNameInputField;
        Text genderText;

        Transform avatarsCellParentTran;
        Transform gendersCellParentTran;

        /// <summary>
        /// Unity calls Awake once per component, so hiding and re-showing this page does not reload
        /// the account values.
        /// </summary>
        void Awake()
        {
            avatarImage = transform.Find("Mask/MoveRoot/CellList/Avatar/Image").GetComponent<Image>();
            nickNameInputField = transform.Find("Mask/MoveRoot/CellList/NameInputField").GetComponent<InputField>();
            genderText = transform.Find("Mask/MoveRoot/CellList/SexCell/Text").GetComponent<Text>();

            avatarsCellParentTran = transform.Find("AvatarsGroup/Scroll View/Viewport/Content");
            gendersCellParentTran = transform.Find("SexToggleGroup/Scroll View/Viewport/Content");

            string curUserNickName = Singleton<Base.AppService.AccountManager>.Instance.GetCurrentUserName();
            int curUserAvatarId = Singleton<Base.AppService.AccountManager>.Instance.GetCurrentUserAvatarId();
            int curUserSex = Singleton<Base.AppService.AccountManager>.Instance.GetCurrentUserSex();


            nickNameInputField.text = curUserNickName;

            // For avatar id 3 this loads UIs/head3. If no sprite is found, the image keeps its
            // current sprite.
            var curAvatarIcon = Resources.Load<Sprite>("UIs/head" + curUserAvatarId);
            if (curAvatarIcon != null)
            {
                avatarImage.sprite = curAvatarIcon;
            }

            genderText.text = Singleton<Base.AppService.AccountManager>.Instance.GetGenderTextInLanguage(Singleton<Base.AppService.AccountManager>.Instance.GetCurrentUserSex());

            // The stored ids index the toggle lists directly, so avatar id 3 switches on the
            // fourth avatar toggle.
            Transform childTran = avatarsCellParentTran.GetChild(curUserAvatarId);
            if (childTran != null)
            {
                childTran.GetComponent<Toggle>().isOn = true;
            }

            childTran = gendersCellParentTran.GetChild(curUserSex);
            if (childTran != null)
            {
                childTran.GetComponent<Toggle>().isOn = true;
            }
        }

        void Start()
        {

        }

        public void OnBackButtonClick()
        {
            gameObject.SetActive(false);
        }

        public void OnAvatarImageClick()
        {
            transform.Find("AvatarsGroup").gameObject.SetActive(true);
        }

        public void OnGenderTextClick()
        {
            transform.Find("SexToggleGroup").gameObject.SetActive(true);
        }

        /// <summary>
        /// Takes its values from the toggles and the input field, not from the previews. A toggle
        /// left on after a cancelled sub-panel is therefore still saved.
        /// </summary>
        public void OnSaveButtonClick()
        {
            string nickName = nickNameInputField.text;

            // The first toggle that is on wins. With none on, the avatar falls back to 0 and the
            // gender to 2.
            int avatarId = 0;
            for (int i = 0; i < avatarsCellParentTran.childCount; i++)
            {
                if (avatarsCellParentTran.GetChild(i).GetComponent<Toggle>().isOn)
                {
                    avatarId = i;
                    break;
                }
            }

            int gender = 2;
            for (int i = 0; i < gendersCellParentTran.childCount; i++)
            {
                if (gendersCellParentTran.GetChild(i).GetComponent<Toggle>().isOn)
                {
                    gender = i;
                    break;
                }
            }

            // Trimming first means a name made only of spaces is rejected with the warning toast.
            nickName = nickName.Trim();
            if (string.IsNullOrEmpty(nickName))
            {
                COMMON.Toast.MakeMessage(COMMON.Languages.GetTextByKey("account_name_none_toast"), COMMON.ToastSheme.Warning);
                return;
            }

            // Both early returns happen before the page is hidden, so it stays open for the user
            // to correct.
            if (!Singleton<Base.AppService.AccountManager>.Instance.CheckNetwork())
            {
                COMMON.Toast.MakeMessage(COMMON.Languages.GetTextByKey("account_nonetwork_toast"), COMMON.ToastSheme.Error);
                return;
            }

            // The avatar id is not part of this request. It is only saved locally in the success
            // branch.
            var model = new Base.AppService.SkypixelProfileModelTemp(null, null, nickName, null, null, null)
            {
                country_code = BRIREREL.Features.BRIRERELCountryCodeManager.defaultManager().CountryCode,
                gender = Singleton<Base.AppService.AccountManager>.Instance.GetGenderStringById(gender)
            };
            Base.AppService.AppServiceAccountManager.updateProfile(model,
                response =>
                {
                    if (response.status == 0)
                    {
                        // Runs only for status 0, so a failed update leaves the locally stored
                        // avatar unchanged.
                        Singleton<Base.AppService.AccountManager>.Instance.SetSignAvatarId(avatarId);

                        COMMON.Toast.MakeMessage(COMMON.Languages.GetTextByKey("account_changeinfo_sucess_toast"), COMMON.ToastSheme.Sucess);
                    }
                    else if (response.status == 2)//token过期
                    {
                        COMMON.InfoShow.ShowPrompt(COMMON.Languages.GetTextByKey("account_invaildtoken_popup_title"),
                           delegate
                           {
                               // Clears the stored account models before raising the token-invalid
                               // event, and only once the user confirms the prompt.
                               Singleton<Base.AppService.AccountManager>.Instance.DeleteModelsInFileAndMemory();
                               COMMON.EventMachine.SendEvent(COMMON.CommonEventID.Event_Logic_TokenInvalid);
                           }, COMMON.Languages.GetTextByKey("common_popup_title_tip"), "");
                    }
                    else
                    {
                        COMMON.Toast.MakeMessage(COMMON.Languages.GetTextByKey("account_changeinfo_fail_toast"), COMMON.ToastSheme.Error);
                    }
                },
                error =>
                {
                    // Transport failures only show a toast; no account state is touched.
                    COMMON.Toast.MakeMessage(COMMON.Languages.GetTextByKey("account_changeinfo_fail__neterror_toast"), COMMON.ToastSheme.Error);
                }
                );

            // Hides the page right after issuing the request, without waiting for either callback.
            gameObject.SetActive(false);
        }

        #region 选头像界面
        /// <summary>
        /// Only refreshes the preview image; the chosen avatar goes nowhere until Save.
        /// </summary>
        public void OnAvatarsPanelConfirmButtonClick()
        {
            int avatarId = 0;
            for (int i = 0; i < avatarsCellParentTran.childCount; i++)
            {
                if (avatarsCellParentTran.GetChild(i).GetComponent<Toggle>().isOn)
                {
                    avatarId = i;
                    break;
                }
            }

            var curAvatarIcon = Resources.Load<Sprite>("UIs/head" + avatarId);
            if (curAvatarIcon != null)
            {
                avatarImage.sprite = curAvatarIcon;
            }

            transform.Find("AvatarsGroup").gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the panel without switching any toggle back, so the earlier selection is not
        /// restored.
        /// </summary>
        public void OnAvatarsPanelCancelButtonClick()
        {
            transform.Find("AvatarsGroup").gameObject.SetActive(false);
        }
        #endregion

        #region 选性别界面
        /// <summary>
        /// Shows the localized name of the first gender toggle that is on, or of id 2 when none is
        /// on.
        /// </summary>
        public void OnGenderPanelConfirmButtonClick(bool value)
        {
            int gender = 2;
            for (int i = 0; i < gendersCellParentTran.childCount; i++)
            {
                if (gendersCellParentTran.GetChild(i).GetComponent<Toggle>().isOn)
                {
                    gender = i;
                    break;
                }
            }

            genderText.text = Singleton<Base.AppService.AccountManager>.Instance.GetGenderTextInLanguage(gender);

            transform.Find("SexToggleGroup").gameObject.SetActive(false);
        }

        public void OnGenderPanelCancelButtonClick()
        {
            transform.Find("SexToggleGroup").gameObject.SetActive(false);
        }
        #endregion

    }
}
