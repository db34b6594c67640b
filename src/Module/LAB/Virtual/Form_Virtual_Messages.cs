/*
 * Holds three message payloads that Json.NET serializes through their JsonProperty fields: a
 * script run result, a project's program content selected by code type, and a project's raw
 * Scratch content taken from the lab manager.
 */
using Newtonsoft.Json;
using Base.TOOL;

namespace Module.LAB.Virtual
{
    internal class ScriptExecuteResultParam
    {
        [JsonProperty]
        public int code;

        [JsonProperty]
        public int line;

        [JsonProperty]
        public string msg;

        public ScriptExecuteResultParam()
        {
            code = 0;
            line = 0;
            msg = "";
        }
    }

    internal class ProgramContentParam
    {
        [JsonProperty]
        public string content;

        public ProgramContentParam(COMMON.BRIRERELScratchProject project)
        {
            // Scratch projects send their description and Python projects their code; any other
            // code type sends an empty string.
            if (project.CodeType == COMMON.DspCodeType.Scratch)
            {
                content = project.ScratchDescription;
            }
            else if (project.CodeType == COMMON.DspCodeType.Python)
            {
                content = project.PythonCode;
            }
            else
            {
                content = "";
            }
        }
    }

    internal class RawScratchContentParam
    {
        [JsonProperty]
        public string rawScratchContent;

        public RawScratchContentParam(COMMON.BRIRERELScratchProject project)
        {
            // Content comes from the shared lab manager singleton.
            rawScratchContent = Singleton<COMMON.BRIRERELLabManager>.Instance.EncryptedContentForProject(project);
        }
    }
}
