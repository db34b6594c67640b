// Stand-in for the robot: the host's `robot …` typed commands, which make the robot do by itself what
// the tests make it do through its hooks (a key's new value, asking for activation, a failing
// calibration step, its camera reading the app's QR code off the screen).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace RobotStandIn
{
    public static partial class Robot
    {
        /// <summary>
        /// One typed command: "set &lt;key&gt; &lt;json&gt;" (Set), "ask-activation" (AskForActivation),
        /// "break-calibration &lt;step&gt;" (BreakCalibration; no step: every step passes) or "scan" (ScanScreen).
        /// </summary>
        public static void RunCommand(string line, TextWriter output)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            switch (words.Length > 0 ? words[0] : "")
            {
                case "set" when words.Length == 3:
                    Set(words[1], words[2]);
                    break;
                case "ask-activation":
                    AskForActivation();
                    break;
                case "break-calibration":
                    BreakCalibration(words.Length > 1 ? words[1] : null, false);
                    break;
                case "scan":
                    if (!ScanScreen())
                    {
                        output.WriteLine("no QR code on screen");
                    }
                    break;
                default:
                    output.WriteLine("robot commands: set <key> <json>, ask-activation, break-calibration <step>, scan");
                    break;
            }
        }

        /// <summary>
        /// The robot's camera is held to the screen: the first QR code among the shown images is read
        /// and handed to ScanQRCode. Returns false when no shown image holds a readable code.
        /// </summary>
        public static bool ScanScreen()
        {
            foreach (GameObject root in EngineLoop.RootObjects)
            {
                foreach (Image image in root.GetComponentsInChildren<Image>())
                {
                    string text = image.sprite != null ? DecodeQRCode(image.sprite.texture) : null;
                    if (text != null)
                    {
                        ScanQRCode(text);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>The text of the QR code drawn into the texture, as a camera reads it, or null.</summary>
        public static string DecodeQRCode(Texture2D texture)
        {
            if (texture == null)
            {
                return null;
            }
            Color32[] pixels = texture.GetPixels32();
            byte[] rgba = new byte[pixels.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                rgba[i * 4] = pixels[i].r;
                rgba[i * 4 + 1] = pixels[i].g;
                rgba[i * 4 + 2] = pixels[i].b;
                rgba[i * 4 + 3] = pixels[i].a;
            }
            ZXing.LuminanceSource source = new ZXing.RGBLuminanceSource(rgba, texture.width, texture.height, ZXing.RGBLuminanceSource.BitmapFormat.RGBA32);
            ZXing.Result result = new ZXing.QrCode.QRCodeReader().decode(new ZXing.BinaryBitmap(new ZXing.Common.HybridBinarizer(source)));
            return result != null ? result.Text : null;
        }
    }
}
