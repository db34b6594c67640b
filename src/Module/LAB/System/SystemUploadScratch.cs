/*
 * Tracks scratch upload state for the LAB skills kept by SkillsManager. At start, and whenever the
 * connection notification reports a disconnect, every skill node's upload flag is cleared and
 * saved to XML, and Event_UpdateScratch is raised with -1. Upload requests arrive through
 * Event_UploadScratch and are guarded by mIsUploaded so only one runs at a time. Scratch-callback
 * notifications clear that guard and write the result into the matching node's upload flag, with
 * blocks and uploadType carrying the current request from the request handler to the callback.
 */
using System.Collections.Generic;
using UnityEngine;

using Base.TOOL;

using COMMON;
using BRIREREL;
namespace Module.LAB.System
{
    public class SystemUploadScratch : LOGIC.ISystem
    {
        enum UploadScratchType
        {
            Single = 0, All = 1,
        }

        UploadScratchType uploadType;
        List<string> blocks;

        bool mIsConnection = false;
        /// <summary>
        /// Set while an upload is in flight; each path that ends an upload, including a null
        /// callback, sets it back to false so new requests are accepted.
        /// </summary>
        bool mIsUploaded = false;
        public void start()
        {
            // Runs before listening starts, so the saved flags are cleared even if no connection
            // notification ever arrives.
            OnInitScratchState();

            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemConnection, this,
                (result) =>
                {
                    if (result.Succeeded)
                    {
                        mIsConnection = (result.Value as BRIRERELBoolParamValue).BoolValue;
                        if (mIsConnection)
                        {
                            OnUploadScratchAllData();
                        }
                        else
                        {
                            OnInitScratchState();
                        }
                    }
                });
            BRIRERELCommandController.Instance().StartListeningOnKey(BRIRERELKeys.BRIRERELRobomasterSystemScratchCallback, this,
                (result) =>
                {
                    if (result.Succeeded)
                    {
                        var value = result.Value as BRIRERELScratchCallbackParamValue;
                        this.OnUploadScratchCallback(value);
                    }
                });
            EventMachine.Register(LABEventID.Event_UploadScratch, this.OnUploadScratchItemData);
        }

        public void stop()
        {
            BRIRERELCommandController.Instance().StopListening(this);
            EventMachine.Unregister(LABEventID.Event_UploadScratch, this.OnUploadScratchItemData);
        }
        public void update()
        {

        }

        void OnInitScratchState()
        {
            foreach (string node in SkillsManager.GetAllSkillsNode())
            {
                SkillsManager.SetValue(false, node, "upload");
            }

            SkillsManager.SaveLABToXML();

            // -1 is sent as the index here, after all nodes have been reset.
            EventMachine.SendEvent(LABEventID.Event_UpdateScratch, -1);
        }

        private void OnUploadScratchAllData()
        {
        }

        /// <summary>
        /// args[0] is the scratch key; a request that arrives while one is pending is dropped, not
        /// queued.
        /// </summary>
        private void OnUploadScratchItemData(params object[] args)
        {
            if (mIsUploaded == true)
            {
                Debug.Log("OnUploadScratchItemData : is uploaded");
                return;
            }
            uploadType = UploadScratchType.Single;
            string fkey = (string)args[0];

            // A fresh list is built per request, so in the Single case blocks holds only this one
            // key.
            blocks = new List<string>();
            blocks.Add(fkey);
            mIsUploaded = true;
            Debug.Log("set mIsUploaded to true , upload one");
            OnUploadScratchIndex(blocks, 0);
            Debug.Log("OnUploadScratchItemData");
        }

        private void OnUploadScratchIndex(List<string> blocks, int index)
        {
            // An index past the end clears the guard, because no callback will follow for it.
            if (index >= blocks.Count)
            {
                Debug.Log("blocks count =" + blocks.Count + " , error!");
                mIsUploaded = false;
                Debug.Log("set mIsUploaded to false , index >= blocks.count");
                return;
            }
            Debug.Log("upload scratch index: " + index);

            string fkey = blocks[index];
        }
        private void OnUploadScratchCallback(BRIRERELScratchCallbackParamValue value)
        {
            if (value == null)
            {
                mIsUploaded = false;
                Debug.Log("set mIsUploaded to false , callback null");
                Debug.Log("OnUploadScratchCallback: value  = null");
                return;
            }
            Debug.Log("OnUploadScratchCallback: " + value.resultCode);

            var success = value.resultCode == BRIRERELScratchResult.Success;
            EventMachine.SendEvent(LABEventID.Event_DidUploadedScratch, success, value.key);

            // In Single mode the key is looked up among all skill nodes rather than in blocks, so
            // the flag and the event index refer to the node's position in SkillsManager's list.
            if (uploadType == UploadScratchType.Single)
            {

                mIsUploaded = false;

                Debug.Log("set mIsUploaded to false , upload single");

                List<string> nodes = SkillsManager.GetAllSkillsNode();
                // If nodes are [a, b, c] and b's scriptId matches value.key, index is 1, b's
                // upload flag is set to success and Event_UpdateScratch carries 1.
                int index = FindUploadedSkill(nodes, value.key);

                Debug.Log("OnUploadScratchCallback single index: " + index);

                if (index == -1)
                {
                    return;
                }

                SkillsManager.SetValue(success, nodes[index], "upload");

                EventMachine.SendEvent(LABEventID.Event_UpdateScratch, index);

                return;
            }



            // For a multi-item run, the position in blocks tells which item finished; the next
            // item is sent only while still connected.
            int uploaded = FindUploadedSkill(blocks, value.key);

            Debug.Log("OnUploadScratchCallback all index: " + uploaded);
            if (uploaded == -1)
            {
                mIsUploaded = false;
                Debug.Log("set mIsUploaded to true , upload index = -1");
                return;
            }



            SkillsManager.SetValue(success, blocks[uploaded], "upload");

            EventMachine.SendEvent(LABEventID.Event_UpdateScratch, uploaded);

            // With 3 blocks and item 1 done, uploaded becomes 2 and item 2 is sent; after item 2
            // it becomes 3 and the run ends, clearing the guard.
            uploaded++;

            if (mIsConnection && uploaded < blocks.Count)
            {
                OnUploadScratchIndex(blocks, uploaded);
            }
            else
            {
                mIsUploaded = false;
                Debug.Log("set mIsUploaded to false , did not connect or upload index > blocks.count");

            }
        }
        /// <summary>
        /// Compares each node's scriptId, read as int and turned into text, with fkey. When several
        /// nodes match, the last match wins, and -1 means none matched. IndexOf returns the first
        /// position of that node string, so a repeated node name reports its earlier position.
        /// </summary>
        private int FindUploadedSkill(List<string> blocks, string fkey)
        {
            int res = -1;
            foreach (string node in blocks)
            {
                if (SkillsManager.GetValue<int>(node, "scriptId").ToString() == fkey)
                {
                    res = blocks.IndexOf(node);
                }
            }
            return res;
        }
    }
}
