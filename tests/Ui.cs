using System.IO;

using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The user's side of a test: typed commands through the start's console, and what a label shows.
    /// </summary>
    public static class Ui
    {
        /// <summary>Runs one console command, which must print nothing (no missing path, no error).</summary>
        public static void Command(string line)
        {
            StringWriter output = new StringWriter();
            EngineConsole.Run(new StringReader(line + "\n"), output);
            Assert.Equal("", output.ToString());
        }

        public static void Click(string path)
        {
            Command("click \"" + path + "\"");
        }

        /// <summary>The text of the label at the path; null when nothing active is there.</summary>
        public static string TextOf(string path)
        {
            GameObject shown = GameObject.Find(path);
            return shown != null ? shown.GetComponent<Text>().text : null;
        }
    }
}
