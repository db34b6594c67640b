using System;
using System.Linq;

using UnityEngine;
using Xunit;

using BRIREREL;
using COMMON;
using LOGIC;
using RobotStandIn;

namespace Tests
{
    /// <summary>
    /// The media library from the menu, over the album the robot stand-in fills.
    /// </summary>
    public class MediaLibraryTests
    {
        private const string View = "UIViewRoot/ViewMediaLibrary";
        private const string Confirm = "UIViewRoot/ViewInfoShow/InfoShowNode/BackGroundCopy/SelectPanel/OKButton";

        /// <summary>
        /// Reads the names of the children of today's date group under the library list and hands
        /// back that group's path through the out parameter; if the group is absent, as when
        /// nothing was taken today, it returns an empty array.
        /// </summary>
        private static string[] Today(out string day)
        {
            day = View + "/List/" + DateTime.Now.ToString("yyyy-MM-dd");
            Transform list = GameObject.Find(day)?.transform;
            return list == null ? new string[0] : Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).name).ToArray();
        }

        [Fact]
        public void TheAlbumIsListedByDayAndItsItemsOpenAndDelete()
        {
            MainThread.InApp(() =>
            {
                BRIRERELLocalAlbumController album = BRIRERELControllerManager.Instance().GetLocalAlbumController();
                // Emptying the album first makes the counts below see only what this test creates.
                album.DeleteFiles(album.LoadAlbumFiles());
                SinglePlayerTests.EnterSinglePlayer();
                // Two photos and a recording of 2 seconds, which the list later shows as two
                // "Photo" entries and one "Video 0:02".
                SinglePlayerTests.PhotoAndRecording(2, 2f);
                SinglePlayerTests.Leave();
                // A new start: the robot powers on again with its album.
                Robot.Reset();
                Robot.Connect();

                Ui.Click("UIViewRoot/ViewMenu/MediaLibraryButton");
                string day;
                string[] items = Today(out day);
                // The texts are sorted before comparing, so the order the list puts its items in
                // does not matter; "Photo" sorts before "Video".
                Assert.Equal(new[] { "Photo", "Photo", "Video 0:02" }, items.Select(name => Ui.TextOf(day + "/" + name)).OrderBy(text => text));
                string photo = items.First(name => Ui.TextOf(day + "/" + name) == "Photo");

                // The photo's original comes from the robot; deleting it leaves two.
                Ui.Click(day + "/" + photo);
                EngineLoop.Run(0.2f);
                // The detail view names the file after the list item with a ".jpg" suffix.
                Assert.Equal(photo + ".jpg", Ui.TextOf(View + "/Detail/File"));
                Ui.Click(View + "/Detail/DeleteButton");
                Ui.Click(Confirm);
                EngineLoop.Run(0.5f);
                Ui.Click(View + "/BackButton");
                EngineLoop.Run(0.5f);
                Assert.Equal(ModuleType.MT_Menu, LogicRoot.Instance.CurrentModule);

                Ui.Click("UIViewRoot/ViewMenu/MediaLibraryButton");
                items = Today(out day);
                // One of the three items was deleted above, so two remain.
                Assert.Equal(2, items.Length);
                Ui.Click(View + "/MulDeleteButton");
                Ui.Click(day + "/" + items[0]);
                Ui.Click(day + "/" + items[1]);
                Assert.Equal("2", Ui.TextOf(View + "/MulDeleteBar/Count"));
                Ui.Click(View + "/MulDeleteBar/DeleteButton");
                Ui.Click(Confirm);
                EngineLoop.Run(0.5f);
                // After the multi-delete both the on-screen group and the album on disk must be
                // empty.
                Assert.Empty(Today(out day));
                Assert.Empty(album.LoadAlbumFiles());
                Ui.Click(View + "/BackButton");
                EngineLoop.Run(0.5f);
            });
        }
    }
}
