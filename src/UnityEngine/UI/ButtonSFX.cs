/*
 * Adds a click sound to a Button, Toggle or ButtonSwitch on the same object and turns off their
 * navigation. Each sound plays from a new temporary GameObject, so quick repeated clicks play side
 * by side. _Audio only ever refers to the latest one.
 */
using UnityEngine;
using UnityEngine.UI;
using Base;

namespace UnityEngine.UI
{
    public class ButtonSFX : MonoBehaviour
    {
        #region 变量

        public AudioClip Sound;
        private AudioSource _Audio;
        #endregion

        private void Awake()
        {
            var normal = new Navigation(); //不要选中的图片样式
            normal.mode = Navigation.Mode.None;

            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(() => { CreateSound(); });
                button.navigation = normal;
            }

            Toggle toggle = GetComponent<Toggle>();
            if (toggle != null)
            {
                // A toggle plays only when it turns on, while a ButtonSwitch plays on either
                // change.
                toggle.onValueChanged.AddListener((bool value) => {
                    if (value) CreateSound();
                });

                toggle.navigation = normal;
            }

            ButtonSwitch _switch = GetComponent<ButtonSwitch>();
            if (_switch != null)
            {
                _switch.onToggle.AddListener((bool value) => {
                    CreateSound();
                });

                _switch.navigation = normal;
            }

        }

        private void CreateSound()
        {
            GameObject soundCamera = new GameObject("uiSound");
            // Kept across scene loads so a click that changes scene still finishes its sound; the
            // object is removed 0.2 seconds after the clip's length.
            DontDestroyOnLoad(soundCamera);
            _Audio = soundCamera.AddComponent<AudioSource>();
            _Audio.clip = Sound;
            _Audio.Play();
            Destroy(soundCamera, Sound.length + 0.2f);
        }
    }
}
