/*
 * Lists the saved block (Scratch) and Python programs as two scrollable button lists, with a
 * top-bar switch choosing which list is shown and setting the manager's current page type to
 * match. Awake finds the hidden sample rows and alert objects. Start then clones one row per
 * project from the lab manager and registers event handlers, which index those row lists and so
 * depend on them existing. List refreshes reuse existing rows, hide any rows left over, and clone
 * more only when projects outnumber rows. The edit, rename and delete alerts share EditingProject,
 * which a row's edit button sets. A new-program event rebuilds one list and flashes its first row.
 */
using COMMON;
using BRIREREL;
using Base.TOOL;
using DG.Tweening;
using Module.LAB.Virtual;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Module.LAB.View
{
    public class LABListPanel : MonoBehaviour
    {
        /// <summary>
        /// Hidden template rows; every list row is a clone of one of these under the same parent.
        /// </summary>
        Button blockSampleBtn;
        Button pyCodeSampleBtn;
        GameObject editPanel;
        GameObject deleteAlert;
        GameObject renameAlert;

        List<Button> BlockButtons;
        List<Button> PyCodeButtons;
        /// <summary>
        /// Project whose edit button was pressed last; the rename and delete handlers act on it and
        /// keep it afterwards.
        /// </summary>
        BRIRERELScratchProject EditingProject;

        void Awake()
        {
            // Runs in Awake so the samples and alerts are found before Start clones rows from
            // them.
            InitUI();
        }

        void Start()
        {
            // Lists are built before the handlers are registered, because both handlers index
            // BlockButtons or PyCodeButtons.
            CreateLists();
            EventMachine.Register(LABEventID.Event_UpdateScratch, OnUpdateSkillUI);
            EventMachine.Register(BRIREREL.DspReceiverEvent.GetDspPath, OnGetDSPPath);
        }

        void OnDestroy()
        {
            // Undoes the registrations from Start so the event machine does not call back into a
            // destroyed panel.
            EventMachine.Unregister(LABEventID.Event_UpdateScratch, OnUpdateSkillUI);
            EventMachine.Unregister(BRIREREL.DspReceiverEvent.GetDspPath, OnGetDSPPath);
        }

        void InitUI()
        {
            blockSampleBtn = transform.Find("BlockListPanel/BlockScrollView/Viewport/Content/ButtonSample").GetComponent<Button>();
            pyCodeSampleBtn = transform.Find("PyCodeListPanel/PyCodeScrollView/Viewport/Content/ButtonSample").GetComponent<Button>();

            // The samples only serve as templates; clones are switched on one by one when they are
            // given a project.
            blockSampleBtn.gameObject.SetActive(false);
            pyCodeSampleBtn.gameObject.SetActive(false);

            editPanel  = transform.Find("Alerts/EditPanel").gameObject;
            deleteAlert = transform.Find("Alerts/DeleteAlert").gameObject;
            renameAlert = transform.Find("Alerts/RenameAlert").gameObject;

            // Switch on means the block list; this sets the same start state that
            // OnBackToEntrancePanelButtonClick restores.
            transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().SetIsOnImmediately(true);
            transform.Find("BlockListPanel").gameObject.SetActive(true);
            transform.Find("PyCodeListPanel").gameObject.SetActive(false);

            // Clearing first keeps a single listener on the switch even if this setup runs more
            // than once.
            transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().onToggle.RemoveAllListeners();
            transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().onToggle.AddListener((arg0) => {
                transform.Find("BlockListPanel").gameObject.SetActive(arg0);
                transform.Find("PyCodeListPanel").gameObject.SetActive(!arg0);
                U3DSingleton<VirtualControlManager>.Instance.CurrentCodePageType = arg0 ? DspCodeType.Scratch : DspCodeType.Python;
                // The list shown now may have gained programs saved while the other one showed.
                OnUpdateSkillUI(-1);
            });
            // Hides the share entry, so the edit panel offers only rename and delete.
            editPanel.transform.Find("Content/Share").gameObject.SetActive(false);
        }

        void OnEditButtonClick(BRIRERELScratchProject project)
        {
            editPanel.SetActive(true);
            // Kept for the later rename or delete confirmation; the edit panel does not clear it
            // when it closes.
            EditingProject = project;
        }

        public void OnSkillButtonClick()
        {
        }

        public void OnRenameButtonClick()
        {
            editPanel.SetActive(false);
            renameAlert.SetActive(true);
            InputField input = renameAlert.transform.Find("Content/Name").GetComponent<InputField>();
            // Focus comes first, then the current title is filled in so the user edits the
            // existing name.
            input.ActivateInputField();
            input.text = EditingProject.Title;
            // Assigned on each open, so every character typed into the name goes through the
            // byte-limit check below.
            input.onValidateInput = OnValidateNameInput;
        }

        public void OnReNameSkill(bool confirm)
        {
            if (!confirm)
            {
                renameAlert.SetActive(false);
                return;
            }
            // Reads the displayed Text child of the input rather than InputField.text.
            string title = renameAlert.transform.Find("Content/Name/Text").GetComponent<Text>().text;
            // An empty name returns with the alert still open, so the user can type again or
            // cancel.
            if (title == null || title.Length == 0)
            {
                return;
            }

            renameAlert.gameObject.SetActive(false);

            if (EditingProject != null)
            {
                // The stored file is deleted while Title still holds the old name, so the delete
                // sees the project as it was saved; the project is then saved again under the new
                // title.
                Singleton<BRIRERELLabManager>.Instance.DeleteProjectFile(EditingProject);
                EditingProject.Title = title;
                Singleton<BRIRERELLabManager>.Instance.SaveProject(EditingProject);

                // The list is only refreshed when the project is in ScratchProjects; -1 asks for a
                // full refresh of the visible list.
                if (Singleton<BRIRERELLabManager>.Instance.ScratchProjects.IndexOf(EditingProject) != -1)
                {
                    OnUpdateSkillUI(-1);
                }
            }
        }

        public void OnShareSkillButtonClick()
        {
        }

        /// <summary>
        /// 限制文本输入框输入字节数(utf8编码)
        /// </summary>
        char OnValidateNameInput(string text, int charIndex, char addedChar)
        {
            // Checks the text as it would be with the new character appended at the end, whatever
            // charIndex is.
            string input = text + addedChar;
            int inputByteCount = Encoding.UTF8.GetBytes(input).Length;
            // Treats every multi-byte character as three bytes. Example: "ab中" is 5 bytes over 3
            // chars, giving chChCount (5-3)/2 = 1 and exChCount 5-3 = 2, a weight of 2*1+2 = 4.
            int chChCount = (inputByteCount - input.Length) / 2;
            int exChCount = inputByteCount - chChCount * 3; // 用了exChCount个utf8字节数为1的字符
            // Each wide character weighs 2 and each one-byte character weighs 1, and 20 is the
            // limit, so an 11th wide character or a 21st ASCII one is refused.
            if (2 * chChCount + exChCount > 20)
            {
                // A zero char makes the Unity InputField drop the typed character.
                return (char)0; // 有东亚文字（如中文），则限制为10个（30字节）；否则限制为20个
            }
            return addedChar;
        }

        public void OnDeleteButtonClick()
        {
            editPanel.SetActive(false);
            deleteAlert.SetActive(true);
        }

        public void OnDeleteSkill(bool delete)
        {
            // The alert closes whether the user confirmed or cancelled.
            deleteAlert.SetActive(false);
            if (delete && EditingProject != null)
            {
                // GuidNum and Sign are sent out before DeleteProject, so listeners get them while
                // the project is still in the manager.
                string sign = EditingProject.Sign;
                EventMachine.SendEvent(LABEventID.Event_DeleteScratch, EditingProject.GuidNum, sign);
                Singleton<BRIRERELLabManager>.Instance.DeleteProject(EditingProject);
                OnUpdateSkillUI(-1);
            }
        }

        public void OnBackgroundClick()
        {
            editPanel.SetActive(false);
            renameAlert.SetActive(false);
            deleteAlert.SetActive(false);
        }

        public void OnNewProjectButtonClick()
        {
            // A null current project makes the block editor open with nothing loaded, unlike a row
            // click, which sets the project first.
            Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = null;
            EventMachine.SendEvent(LABEventID.Event_OpenBlock);
        }

        /// <summary>
        /// Event_UpdateScratch handler. args[0] must be an int row index (-1 for a full refresh)
        /// and args[1] an optional bool asking for both lists to be refreshed; a missing args[0]
        /// throws.
        /// </summary>
        void OnUpdateSkillUI(params object[] args)
        {
            int updateIndex = (int)args[0];
            bool updateAll = false;
            if (args.Length > 1)
                updateAll = (bool)args[1];
            // When both lists are refreshed, the row index is ignored.
            if (updateAll)
            {
                UpdateSkillUIScratch(-1);
                UpdateSkillUIPython(-1);
            }
            else if (U3DSingleton<VirtualControlManager>.Instance.CurrentCodePageType == DspCodeType.Scratch)
            {
                UpdateSkillUIScratch(updateIndex);
            }
            else if (U3DSingleton<VirtualControlManager>.Instance.CurrentCodePageType == DspCodeType.Python)
            {
                UpdateSkillUIPython(updateIndex);
            }
        }

        void UpdateSkillUIScratch(int updateIndex)
        {
            List<BRIRERELScratchProject> Projects = Singleton<BRIRERELLabManager>.Instance.BlockProjects;
            // A valid index rewrites only that row, without touching visibility or creating rows.
            if (updateIndex >= 0 && updateIndex < BlockButtons.Count && updateIndex < Projects.Count)
            {
                UpdateButtonWithProject(BlockButtons[updateIndex], Projects[updateIndex]);
            }
            else if (BlockButtons.Count > Projects.Count)
            {
                for (int i = 0; i < BlockButtons.Count; i++)
                {
                    Button button = BlockButtons[i];
                    if (i < Projects.Count)
                    {
                        BRIRERELScratchProject project = Projects[i];
                        UpdateButtonWithProject(button, project);
                        button.gameObject.SetActive(true);
                    }
                    else
                    {
                        button.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < Projects.Count; i++)
                {
                    BRIRERELScratchProject project = Projects[i];
                    if (i < BlockButtons.Count)
                    {
                        Button button = BlockButtons[i];
                        UpdateButtonWithProject(button, project);
                        button.gameObject.SetActive(true);
                    }
                    else
                    {
                        GameObject buttonObject = GameObject.Instantiate(blockSampleBtn.gameObject, blockSampleBtn.transform.parent);
                        Button button = buttonObject.GetComponent<Button>();
                        UpdateButtonWithProject(button, project);
                        buttonObject.SetActive(true);
                        BlockButtons.Add(button);
                    }
                }
            }
        }

        void UpdateSkillUIPython(int updateIndex)
        {
            // Same three cases as UpdateSkillUIScratch, applied to the Python list and its rows.
            List<BRIRERELScratchProject> Projects = Singleton<BRIRERELLabManager>.Instance.PythonProjects;
            if (updateIndex >= 0 && updateIndex < PyCodeButtons.Count && updateIndex < Projects.Count)
            {
                UpdateButtonWithProject(PyCodeButtons[updateIndex], Projects[updateIndex]);
                return;
            }
            if (PyCodeButtons.Count > Projects.Count)
            {
                for (int i = 0; i < PyCodeButtons.Count; i++)
                {
                    Button button = PyCodeButtons[i];
                    if (i < Projects.Count)
                    {
                        BRIRERELScratchProject project = Projects[i];
                        UpdateButtonWithProject(button, project);
                        button.gameObject.SetActive(true);
                    }
                    else
                    {
                        button.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < Projects.Count; i++)
                {
                    BRIRERELScratchProject project = Projects[i];
                    if (i < PyCodeButtons.Count)
                    {
                        Button button = PyCodeButtons[i];
                        UpdateButtonWithProject(button, project);
                        button.gameObject.SetActive(true);
                    }
                    else
                    {
                        GameObject buttonObject = GameObject.Instantiate(pyCodeSampleBtn.gameObject, pyCodeSampleBtn.transform.parent);
                        Button button = buttonObject.GetComponent<Button>();
                        UpdateButtonWithProject(button, project);
                        buttonObject.SetActive(true);
                        PyCodeButtons.Add(button);
                    }
                }
            }
        }

        void CreateLists()
        {
            // Row lists are created here, so a refresh event that came before Start would find
            // them null.
            BlockButtons = new List<Button>();
            // Each row is a clone parented next to the sample and filled before it is shown.
            foreach (BRIRERELScratchProject project in Singleton<BRIRERELLabManager>.Instance.BlockProjects)
            {
                GameObject buttonObject = GameObject.Instantiate(blockSampleBtn.gameObject, blockSampleBtn.transform.parent);
                Button button = buttonObject.GetComponent<Button>();
                UpdateButtonWithProject(button, project);
                buttonObject.SetActive(true);
                BlockButtons.Add(button);
            }

            PyCodeButtons = new List<Button>();
            foreach (BRIRERELScratchProject project in Singleton<BRIRERELLabManager>.Instance.PythonProjects)
            {
                GameObject buttonObject = GameObject.Instantiate(pyCodeSampleBtn.gameObject, pyCodeSampleBtn.transform.parent);
                Button button = buttonObject.GetComponent<Button>();
                UpdateButtonWithProject(button, project);
                buttonObject.SetActive(true);
                PyCodeButtons.Add(button);
            }
            Debug.Log("lab:----->BlockProjects Count:" + Singleton<BRIRERELLabManager>.Instance.BlockProjects.Count);
            Debug.Log("lab:----->PythonProjects Count:" + Singleton<BRIRERELLabManager>.Instance.PythonProjects.Count);
        }

        /// <summary>
        /// Fills a row from a project and rebinds its clicks; rows are reused for other projects,
        /// so this can run many times on one button.
        /// </summary>
        void UpdateButtonWithProject(Button button, BRIRERELScratchProject project)
        {
            button.transform.Find("Background/Title").GetComponent<Text>().text = project.Title;
            button.transform.Find("Background/Time").GetComponent<Text>().text = project.CreatDate;
            // The upload label is always set to the same fixed text, whatever the project holds.
            button.transform.Find("Background/Upload").GetComponent<Text>().text = "未上传";
            Text typeText = button.transform.Find("Background/Type").GetComponent<Text>();
            bool isSkill = false;
            // Linear scan of the skill projects, matching on GuidNum rather than on object
            // identity.
            foreach (BRIRERELScratchProject skillProject in Singleton<BRIRERELLabManager>.Instance.SkillProjects.Values)
            {
                if (skillProject.GuidNum == project.GuidNum)
                {
                    isSkill = true;
                    break;
                }
            }
            if (isSkill)
            {
                typeText.text = "技能";
            }
            else
            {
                typeText.text = "";
            }
            // Old listeners are removed first; otherwise a reused row would also open the project
            // it showed before.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => { 
                // Clicking a row makes that project the current one, then asks for the block
                // editor to open.
                Singleton<BRIRERELLabManager>.Instance.CurrentEditingProject = project;
                EventMachine.SendEvent(LABEventID.Event_OpenBlock);
            });

            Button editButton = button.transform.Find("Background/EditBtn").GetComponent<Button>();
            editButton.onClick.RemoveAllListeners();
            editButton.onClick.AddListener(() => { OnEditButtonClick(project); });
        }

        /// <summary>
        /// args[0] must be a BRIRERELScratchProject. The list is rebuilt and row 0 is treated as
        /// the new program, so the manager has to keep it first.
        /// </summary>
        void OnGetDSPPath(params object[] args)
        {
            // A Scratch project refreshes the block list and anything else counts as Python; the
            // list refreshed fully here is the new program's list, whichever page is showing.
            BRIRERELScratchProject project = (BRIRERELScratchProject)args[0];
            Button newButton;
            Color oldColor;
            if (project.CodeType == DspCodeType.Scratch)
            {
                UpdateSkillUIScratch(-1);
                newButton = BlockButtons[0];
                // The base color comes from the sample, not from the row, so a tween stopped
                // midway cannot leave a partly bright color as the one to restore.
                oldColor = blockSampleBtn.transform.Find("Background").GetComponent<Image>().color;
                // Page switching and scrolling happen only while the panel is visible in the
                // hierarchy; the flash runs either way.
                if (transform.gameObject.activeInHierarchy)
                {
                    if (U3DSingleton<VirtualControlManager>.Instance.CurrentCodePageType == DspCodeType.Python)
                    {
                        // Flips the switch away from the Python page; changing panels and page
                        // type is done by the onToggle listener added in InitUI.
                        bool isOn = transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().isOn;
                        transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().isOn = !isOn;
                    }
                    Vector3 v = (Vector3)transform.Find("BlockListPanel/BlockScrollView/Viewport/Content").GetComponent<RectTransform>().anchoredPosition;
                    // Zeroing the content's y scrolls the list back to its start.
                    v.y = 0;
                    transform.Find("BlockListPanel/BlockScrollView/Viewport/Content").GetComponent<RectTransform>().anchoredPosition = v; 
                }
            }
            else
            {
                UpdateSkillUIPython(-1);
                newButton = PyCodeButtons[0];
                oldColor = pyCodeSampleBtn.transform.Find("Background").GetComponent<Image>().color;
                if (transform.gameObject.activeInHierarchy)
                {
                    if (U3DSingleton<VirtualControlManager>.Instance.CurrentCodePageType == DspCodeType.Scratch)
                    {
                        bool isOn = transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().isOn;
                        transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().isOn = !isOn;
                    }
                    Vector3 v = (Vector3)transform.Find("PyCodeListPanel/PyCodeScrollView/Viewport/Content").GetComponent<RectTransform>().anchoredPosition;
                    v.y = 0;
                    transform.Find("PyCodeListPanel/PyCodeScrollView/Viewport/Content").GetComponent<RectTransform>().anchoredPosition = v;
                }
            }
            // The color is brightened by doubling its HSV value. Example: a value of 0.4 becomes
            // 0.8 with hue and saturation kept.
            Color.RGBToHSV(oldColor, out float h, out float s, out float value);
            Color highlightColor = Color.HSVToRGB(h, s, value*2);

            // Stops any flash still running on this row, so a second new program in quick
            // succession restarts from a single tween.
            newButton.transform.Find("Background").GetComponent<Image>().DOKill();
            // Fades to the bright color over 1 second, then back to the base color over 0.8
            // seconds.
            newButton.transform.Find("Background").GetComponent<Image>().DOColor(highlightColor, 1).OnComplete(() => { 
                newButton.transform.Find("Background").GetComponent<Image>().DOColor(oldColor, 0.8f);
            });
        }

        /// <summary>
        /// 返回主界面
        /// </summary>
        public void OnBackToEntrancePanelButtonClick()
        {
            // Both lists are scrolled back to their start so the next opening does not show an old
            // scroll position.
            transform.Find("BlockListPanel/BlockScrollView/Viewport/Content").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            transform.Find("PyCodeListPanel/PyCodeScrollView/Viewport/Content").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            // Restores the start state set in InitUI: block list shown, switch on, Scratch page
            // type.
            transform.Find("TopBar/SwitchButton").GetComponent<ButtonSwitch>().SetIsOnImmediately(true);
            transform.Find("BlockListPanel").gameObject.SetActive(true);
            transform.Find("PyCodeListPanel").gameObject.SetActive(false);
            U3DSingleton<VirtualControlManager>.Instance.CurrentCodePageType = DspCodeType.Scratch;
            // The parent is hidden rather than this object, so the whole screen closes, and the lab
            // returns to the menu.
            transform.parent.gameObject.SetActive(false);
            // Other listeners are told the lab closed once this screen is hidden.
            EventMachine.SendEvent(LABEventID.Event_UICloseLab);
        }
    }
}
