/*
 * Defines the JSON shapes sent to the lab page: Newtonsoft.Json serializes them and the text
 * becomes the argument of a jsbridge call. VirtualWebAckMessage is the reply envelope; the other
 * classes are payloads that go into its data or are pushed on their own. ProgramListModuleParam
 * copies a project's fields and asks the lab manager for the project's skill type.
 */
using System.Collections.Generic;
using COMMON;
using Newtonsoft.Json;

namespace Module.LAB.Virtual
{
    /// <summary>
    /// Why a page request failed; None (0) is success.
    /// </summary>
    public enum WebAckErrorType
    {
        /// <summary>
        /// The page reads these numbers, so reordering the members changes what each code means.
        /// </summary>
        None = 0,
        ArgumentIsMissing,
        GuidNotExist,
        InstallAPMFailed,
        DspDownloadFailed,
        DspDownloadTimeout
    }

    /// <summary>
    /// The answer to a page request: code 0 and the request's data, or the error's code.
    /// </summary>
    public class VirtualWebAckMessage
    {
        [JsonProperty]
        public int code;

        [JsonProperty]
        public object data;

        /// <summary>
        /// Code 0 with null data is the plain success reply.
        /// </summary>
        public VirtualWebAckMessage()
        {
        }

        /// <summary>
        /// Passing a WebAckErrorType picks this constructor, and data stays null.
        /// </summary>
        public VirtualWebAckMessage(WebAckErrorType error)
        {
            code = (int)error;
        }

        /// <summary>
        /// Any other argument picks this one, with code 0.
        /// </summary>
        public VirtualWebAckMessage(object data)
        {
            this.data = data;
        }
    }

    public class VirtualWebAckGetCarStatusMessage
    {
        [JsonProperty]
        public int state;

        /// <summary>
        /// The state number is passed through unchanged.
        /// </summary>
        public VirtualWebAckGetCarStatusMessage(int state)
        {
            this.state = state;
        }
    }

    public class VirtualWebAckGetListDataMessage
    {
        [JsonProperty]
        public List<ProgramListModuleParam> list;

        /// <summary>
        /// Keeps the list it is given; an empty list serializes as [].
        /// </summary>
        public VirtualWebAckGetListDataMessage(List<ProgramListModuleParam> list)
        {
            this.list = list;
        }
    }

    public class VirtualWebAckRunBlockMessage
    {
        [JsonProperty]
        public string guid;

        public VirtualWebAckRunBlockMessage(string guid)
        {
            this.guid = guid;
        }
    }

    public class VirtualWebAckDownloadDspMessage
    {
        [JsonProperty]
        public string guid;

        /// <summary>
        /// "Scratch" or "Python".
        /// </summary>
        [JsonProperty]
        public string type;

        /// <summary>
        /// Takes the values as given; nothing here checks that type is "Scratch" or "Python".
        /// </summary>
        public VirtualWebAckDownloadDspMessage(string guid, string type)
        {
            this.guid = guid;
            this.type = type;
        }
    }

    public class VirtualWebAckDeviceFirmwareVersionMessage
    {
        [JsonProperty]
        public string version;

        public VirtualWebAckDeviceFirmwareVersionMessage(string version)
        {
            this.version = version;
        }
    }

    /// <summary>
    /// The block the robot is running and its execute state, pushed to the page's glowBlock.
    /// </summary>
    public class VirtualWebBlockStatePushMessage
    {
        [JsonProperty]
        public string id;

        [JsonProperty]
        public int state;

        /// <summary>
        /// The id and state are stored exactly as passed in.
        /// </summary>
        public VirtualWebBlockStatePushMessage(string id, int state)
        {
            this.id = id;
            this.state = state;
        }
    }

    /// <summary>
    /// One program as the page's program list shows it.
    /// </summary>
    public class ProgramListModuleParam
    {
        [JsonProperty]
        public string guid;

        [JsonProperty]
        public string title;

        [JsonProperty]
        public string creationDate;

        [JsonProperty]
        public string modifyTime;

        [JsonProperty]
        public int codeType;

        [JsonProperty]
        public int skillType;

        /// <summary>
        /// Copies the project's values as they are, with CodeType sent as its number.
        /// </summary>
        public ProgramListModuleParam(BRIRERELScratchProject project)
        {
            guid = project.GuidNum;
            title = project.Title;
            creationDate = project.CreatDate;
            modifyTime = project.ModifyTime;
            codeType = (int)project.CodeType;
            // Requires BRIRERELLabManager.Instance whenever an entry is built.
            skillType = (int)BRIRERELLabManager.Instance.SkillTypeForProject(project);
        }
    }
}
