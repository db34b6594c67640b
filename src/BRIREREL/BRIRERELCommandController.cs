/*
 * Bridges Unity code to a native layer through BRIRERELUnityBridge. Requests to read, write, act
 * on or listen to a key go out as events, and answers come back through OnEventCallback. Each get,
 * set or action takes a sequence number from CallbackDictionary and sends it as the event tag. The
 * sequence number in the reply selects the stored callback, which is then removed. Replies are
 * re-posted to the main thread before any callback runs. Listening keeps a per-key list of
 * listeners and tells the bridge to start or stop only when that list changes between empty and
 * non-empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ValnoRex;
using System.Runtime.InteropServices;

namespace BRIREREL
{
	public class BRIRERELCommandController : MonoBehaviour, BRIRERELEventHandler {

		/// <summary>
		/// Set by Awake, so it is null until a controller has woken, and the most recently woken
		/// instance replaces any earlier one.
		/// </summary>
		private static BRIRERELCommandController mInstance;
		public static BRIRERELCommandController Instance() 
		{
			return mInstance;
		}

		// Use this for initialization
		void Awake()
		{
			mInstance = this;
			// Registering for these four event types is what lets replies reach OnEventCallback;
			// GetAvailableValue and StopListening are sent but never registered here, so no
			// replies for them are routed back.
			BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.GetValue);
			BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.SetValue);
			BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.PerformAction);
			BRIRERELUnityBridge.Instance().RegisterEventHandler(this, BRIRERELUnityEventType.StartListening);
		}

		void OnDestroy()
		{
			// Unregisters every event type at once, so a destroyed controller stops receiving
			// bridge callbacks.
			BRIRERELUnityBridge.Instance().UnregisterEventHandler(this);
		}

		//S0: BRIRERELEventHandler implementation
		public void OnEventCallback(BRIRERELUnityEvent e, IntPtr ptr, int length, ulong tag)
		{
			// The top byte of the tag carries the payload's data type, and the lower bits carry
			// the sequence number. For a tag of 0x0100000000000007, shifting by 56 leaves 0x01.
			// Tags with a type other than String or Number are ignored.
			switch ((BRIRERELUnityDataType)((tag >> 56) & 0xff))
			{
			case BRIRERELUnityDataType.String:
			{
				// The text is copied out of native memory before dispatch, so the queued lambda
				// holds a managed string rather than the pointer.
				var value = BRIRERELTextCoding.StringFromPtr(ptr);
				BRIRERELThreading.DispatchOnMainThread(()=>{
						OnCommandEventCallback(e, value, tag);
						});
			}
				break;
			case BRIRERELUnityDataType.Number:
			{
				// Numbers are read as a 64-bit integer and turned into decimal text, so both
				// branches hand OnCommandEventCallback a string.
				var value = Marshal.ReadInt64(ptr);
				BRIRERELThreading.DispatchOnMainThread(()=>{
						OnCommandEventCallback(e, value.ToString(), tag);
						});
			}
				break;
            }
		}

		//E0: BRIRERELEventHandler implementation
        public BRIRERELResult GetAvailableValueForKey(BRIRERELKeys key) 
		{
            // Synchronous read that returns the bridge's current value without waiting for a reply
            // event; StartListeningOnKey uses it to deliver a cached value at once.
            if (!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Read))
            {
                throw new Exception("Get value failed. Key " + key.GetType().Name + " can not read.");
            }
			uint eventSubType = BRIRERELKeyHelper.GetKeyValueByKey(key);
			// The event objects are shared fields, so resetting the subtype and sending must
			// happen together; the subtype names the key on the native side.
			m_GetAvalialbleEvent.ResetSubType(eventSubType);

			string value = BRIRERELUnityBridge.Instance().GetStringValueWithEvent(m_GetAvalialbleEvent);
			return new BRIRERELResult(value);
		}

		public void GetValueForKey(BRIRERELKeys key, Action<BRIRERELResult> callback) 
		{
            if (!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Read))
            {
                throw new Exception("Get failed. Key " + key.GetType().Name + " can not read.");
            }

			uint eventSubType = BRIRERELKeyHelper.GetKeyValueByKey(key);
			// The sequence number is taken from the Getter counter and stored with the callback;
			// the reply must carry it back for the callback to be found.
			uint sequenceNumber = callbackDelegate.addAction(CallbackType.Getter, callback);
			m_GetEvent.ResetSubType(eventSubType);
			BRIRERELUnityBridge.Instance().SendEvent(m_GetEvent, IntPtr.Zero, (ulong)sequenceNumber);
		}

		public void SetValueForKey(BRIRERELKeys key, BRIRERELParamValue paramValue, Action<BRIRERELResult> callback) 
		{
			if(!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Write))
			{
				throw new Exception("Set Value Error. Key " + key.GetType().Name  + " can not write.");
			}
			var property = BRIRERELKeyHelper.GetKeyProperty(key);
			// Passes when the key's declared data type is the runtime type of paramValue or
			// derives from it.
			if(!paramValue.GetType().IsAssignableFrom(property.DataType))
			{
				throw new Exception("Set Value Error: Parameter Type Error");
			}

			uint eventSubType = BRIRERELKeyHelper.GetKeyValueByKey(key);
			uint sequenceNumber = callbackDelegate.addAction(CallbackType.Setter, callback);

			m_SetEvent.ResetSubType(eventSubType);

			if (paramValue.EncodeType == BRIRERELParamValueType.String)
			{
				var value = paramValue.Encode();
				BRIRERELUnityBridge.Instance().SendEvent(m_SetEvent, value, (ulong)sequenceNumber);
			}
			else if(paramValue.EncodeType == BRIRERELParamValueType.Struct)
			{
				// The struct is placed in unmanaged memory and freed right after SendEvent
				// returns, so the bridge must be done with the pointer by then.
				IntPtr structPtr = paramValue.EncodeStruct();
				BRIRERELUnityBridge.Instance().SendEvent(m_SetEvent, structPtr, (ulong)sequenceNumber);
                Marshal.FreeHGlobal(structPtr);
            }
			else if(paramValue.EncodeType == BRIRERELParamValueType.Number)
			{
				var value = paramValue.EncodeNumber();
				BRIRERELUnityBridge.Instance().SendEvent(m_SetEvent, value, (ulong)sequenceNumber);
			}
		}

		public void SetValueForKey(BRIRERELKeys key, BRIRERELParamValue paramValue)
		{
			SetValueForKey(key, paramValue, null);
		}

		public void performAction(BRIRERELKeys key)
		{
			performAction(key, (Action<BRIRERELResult>)null);
		}

		public void performAction(BRIRERELKeys key, Action<BRIRERELResult> callback)
		{
			if(!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Action))
			{
				throw new Exception("Perform action failed. Key has no access type of AccessType_Action");
			}

			// Actions share the Setter counter and dictionary with SetValue, because
			// OnCommandEventCallback routes both replies to OnSetValueCallback.
			uint sequenceNumber = callbackDelegate.addAction(CallbackType.Setter, callback);

			uint eventSubType = BRIRERELKeyHelper.GetKeyValueByKey(key);
			m_ActionEvent.ResetSubType(eventSubType);
			BRIRERELUnityBridge.Instance().SendEvent(m_ActionEvent, IntPtr.Zero, (ulong)sequenceNumber);
		}

		/// <summary>
		/// Generic so that performAction(key, null) still means "no callback" rather than being
		/// ambiguous with this overload.
		/// </summary>
		public void performAction<T>(BRIRERELKeys key, T paramValue) where T : BRIRERELParamValue
		{
			performAction(key, paramValue, null);
		}

		/// <summary>
		/// This overload does not check AccessType_Action itself; the long overload checks before
		/// delegating here.
		/// </summary>
		public void performAction(BRIRERELKeys key, BRIRERELParamValue paramValue, Action<BRIRERELResult> callback)
		{
			uint sequenceNumber = callbackDelegate.addAction(CallbackType.Setter, callback);

			uint eventSubType = BRIRERELKeyHelper.GetKeyValueByKey(key);
			m_ActionEvent.ResetSubType(eventSubType);

			var property = BRIRERELKeyHelper.GetKeyProperty(key);
			if(!paramValue.GetType().IsAssignableFrom(property.DataType))
			{
				throw new Exception("Perform Action Error: Parameter Type Error");
			}

			// Any encode type other than String or Struct is sent as a number.
			if(paramValue.EncodeType == BRIRERELParamValueType.String)
			{
                string value = "";
                if (paramValue != null)
				    value = paramValue.Encode();
                BRIRERELUnityBridge.Instance().SendEvent(m_ActionEvent, value, (ulong)sequenceNumber);
            }
			else if (paramValue.EncodeType == BRIRERELParamValueType.Struct)
			{
				IntPtr structPtr = IntPtr.Zero;
				if (paramValue != null)
				    structPtr = paramValue.EncodeStruct();
				BRIRERELUnityBridge.Instance().SendEvent(m_ActionEvent, structPtr, (ulong)sequenceNumber);
				Marshal.FreeHGlobal(structPtr);
			}
			else
			{
				ulong value = 0;
				if (paramValue != null)
				    value = paramValue.EncodeNumber();
				BRIRERELUnityBridge.Instance().SendEvent(m_ActionEvent, value, (ulong)sequenceNumber);
			}
		}

		public void SetValueForKey(BRIRERELKeys key, long value, Action<BRIRERELResult> callback)
		{
			if(!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Write))
			{
				throw new Exception("Set Value Error: Key " + key.GetType().Name  + " can not write.");
			}

			uint eventSubType = BRIRERELKeyHelper.GetKeyValueByKey(key);
			uint sequenceNumber = callbackDelegate.addAction(CallbackType.Setter, callback);


			BRIRERELParamValue paramValue;
			var property = BRIRERELKeyHelper.GetKeyProperty(key);
			// The key's data type picks the wrapper, tried in the order long, bool, float, string,
			// and the first match wins. For example, value 3 for a bool key becomes true, while 0
			// or -5 becomes false.
			if(property.DataType.IsAssignableFrom(typeof(BRIRERELLongParamValue)))
			{
				paramValue = new BRIRERELLongParamValue(value);
			}
			else if(property.DataType.IsAssignableFrom(typeof(BRIRERELBoolParamValue)))
			{
				paramValue = new BRIRERELBoolParamValue(value > 0);
			}
			else if(property.DataType.IsAssignableFrom(typeof(BRIRERELFloatParamValue)))
			{
				paramValue = new BRIRERELFloatParamValue((float)value);
			}
			else if(property.DataType.IsAssignableFrom(typeof(BRIRERELStringParamValue)))
			{
				paramValue = new BRIRERELStringParamValue(value.ToString());
			}
			else
			{
				throw new Exception("Set Value Error: Parameter Type Error");
			}
			// Every conversion is sent through Encode(), as a string, whatever the wrapper type.
			var jsonValue = paramValue.Encode();
			m_SetEvent.ResetSubType(eventSubType);
			BRIRERELUnityBridge.Instance().SendEvent(m_SetEvent, jsonValue, (ulong)sequenceNumber);

		}

		public void SetValueForKey(BRIRERELKeys key, long value)
		{
			SetValueForKey(key, value, null);
		}

		public void performAction(BRIRERELKeys key, long value)
		{
			performAction(key, value, null);
		}

		public void performAction(BRIRERELKeys key, long value, Action<BRIRERELResult> callback)
		{
			if(!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Action))
			{
				throw new Exception("Perform action failed. Key has no access type of AccessType_Action");
			}

			BRIRERELParamValue paramValue;
            var property = BRIRERELKeyHelper.GetKeyProperty(key);
            if (property.DataType.IsAssignableFrom(typeof(BRIRERELLongParamValue)))
            {
                paramValue = new BRIRERELLongParamValue(value);
            }
            else if (property.DataType.IsAssignableFrom(typeof(BRIRERELBoolParamValue)))
            {
                paramValue = new BRIRERELBoolParamValue(value > 0);
            }
            else if (property.DataType.IsAssignableFrom(typeof(BRIRERELFloatParamValue)))
            {
                paramValue = new BRIRERELFloatParamValue((float)value);
            }
            else if (property.DataType.IsAssignableFrom(typeof(BRIRERELStringParamValue)))
            {
                paramValue = new BRIRERELStringParamValue(value.ToString());
            }
            else
            {
                throw new Exception("Set Value Error: Parameter Type Error");
            }

			performAction(key, paramValue, callback);
		}

		/// <summary>
		/// Sends with tag 0 and registers no callback, so nothing is invoked for any reply.
		/// </summary>
		public void directSendValue(BRIRERELKeys key, ulong value)
		{
			uint eventSubType = BRIRERELKeyHelper.GetKeyValueByKey(key);
			m_ActionEvent.ResetSubType(eventSubType);
			BRIRERELUnityBridge.Instance().SendEvent(m_ActionEvent, value, 0);
		}

		//sub-catogory processors
		private void OnCommandEventCallback(BRIRERELUnityEvent e, string value, ulong tag)
		{
			// SetValue and PerformAction replies go to the same handler; other event types are
			// dropped.
			switch (e.Type)
			{
			case BRIRERELUnityEventType.GetValue:
				{
					OnGetValueCallback(value, tag);
				}
				break;
			case BRIRERELUnityEventType.SetValue:
			case BRIRERELUnityEventType.PerformAction:
				{
					OnSetValueCallback(value, tag);
				}
				break;
			case BRIRERELUnityEventType.StartListening:
				{
					OnListeningUpdates(value, tag);
				}
				break;
			default:
				break;
			}
		}

		private void OnGetValueCallback(string value, ulong tag)
		{
			// The callback is looked up by the sequence number parsed into the result, then
			// removed by the low 32 bits of the tag, so each callback runs at most once.
			BRIRERELResult result = new BRIRERELResult(value);
			callbackDelegate.invoke(CallbackType.Getter, result);
			callbackDelegate.removeAction(CallbackType.Getter, (uint)tag);
		}

		private void OnSetValueCallback(string value, ulong tag)
		{
			BRIRERELResult result = new BRIRERELResult(value);
			callbackDelegate.invoke(CallbackType.Setter, result);
			callbackDelegate.removeAction(CallbackType.Setter, (uint)tag);
		}

		//callback for common listening

		private void OnListeningUpdates(string value, ulong tag)
		{
			// Empty or null updates are dropped before any listener sees them.
			if(string.IsNullOrEmpty(value))
			{
				return;
			}
			BRIRERELResult result = new BRIRERELResult(value);
			callbackListening(result);
		}

		/// <summary>
		/// Selects which dictionary and counter CallbackDictionary uses; a Getter and a Setter
		/// request can hold the same number without clashing.
		/// </summary>
		private enum CallbackType
		{
			Getter,
			Setter
		}

		private CallbackDictionary callbackDelegate = new CallbackDictionary();
		//M1: callback method

		private class CallbackDictionary
		{
			/// <summary>
			/// One dictionary per callback type, indexed by the enum's value, mapping sequence
			/// number to callback.
			/// </summary>
			List<Dictionary<uint, Delegate>> mlist = new List<Dictionary<uint, Delegate>>();
			uint[] DicCount = new uint[3];
			public CallbackDictionary()
			{
				for (int i = 0; i < 3; i++)
				{
					Dictionary<uint, Delegate> mdic = new Dictionary<uint, Delegate>();
					mlist.Add(mdic);
					DicCount[i] = 0;
				}
			}

			/// <summary>
			/// The counter advances even when the callback is null, so every request gets its own
			/// number. The first number is 1: after two Setter calls the next is 3.
			/// </summary>
			public uint addAction(CallbackType type, Delegate action)
			{
				DicCount[(int)type]++;
				if (action != null)
				{
					mlist[(int)type][DicCount[(int)type]] = action;
				}
				return DicCount[(int)type];
			}

			/// <summary>
			/// Stores a callback under a caller-chosen number without touching the counter; null is
			/// ignored.
			/// </summary>
			public void addAction(CallbackType type, uint seq, Delegate action)
			{
				if (action == null)
				{
					return;
				}
				mlist[(int)type][seq] = action;
			}

			public void removeAction(CallbackType type, uint seq)
			{
				if (mlist[(int)type].ContainsKey(seq))
				{
					mlist[(int)type].Remove(seq);
				}
			}

			public void invoke(CallbackType type, BRIRERELResult param)
			{
				Delegate action = null;
				// A result whose sequence number has no entry, or whose stored delegate is not an
				// Action<BRIRERELResult>, is silently skipped.
				if (mlist[(int)type].TryGetValue(param.SequenceNumber, out action))
				{
					var callback = action as Action<BRIRERELResult>;
					if (callback != null)
					{
						callback(param);
					}
				}
			}

			/// <summary>
			/// After this, sequence numbers restart at 1 and all pending callbacks are lost.
			/// </summary>
			public void clear()
			{
				for (int i = 0; i < 3; i++)
				{
					DicCount[i] = 0;
					mlist[i].Clear();
				}
			}
		}
		//O0: callback methods

		//M2: listening methods
		public void StartListeningOnKey(BRIRERELKeys key, System.Object listener, Action<BRIRERELResult> callback, Boolean fetchFromCache = true)
		{
			// A null callback or listener makes this a no-op rather than an error.
			if(callback == null || listener == null)
			{
				return;
			}

			if(!BRIRERELKeyHelper.HasAccessType(key, KeyAccessType.AccessType_Read))
			{
				throw new Exception("Listen key failed. Key " + key.GetType().Name  + " can not read.");
			}

			bool shouldReallyStartListening = false;
			ArrayList list = null;
			if(!mListenerDictionary.TryGetValue(key, out list))
			{
				list = new ArrayList();
				mListenerDictionary.Add(key, list);
			}
			// An empty list here, whether new or left empty by StopListening, means the bridge is
			// not listening on this key, so a start event is needed.
			if(list.Count == 0)
			{
				shouldReallyStartListening = true;
			}


			var lsn = new BRIRERELListener(listener.GetType().Name, callback);
			lsn.Owner = listener;
			// Contains uses BRIRERELListener.Equals, which compares type name and callback but not
			// Owner; a second object of the same type passing the same callback is treated as a
			// duplicate and not added.
			if(!list.Contains(lsn))
			{
				list.Add(lsn);
				Debug.Log("RM: StartListening " + key + " ListenerNum: " + list.Count);
			}

			if(shouldReallyStartListening)
			{
				uint eventSubType = BRIRERELKeyHelper.GetKeyValueByKey(key);
				m_StartListeningEvent.ResetSubType(eventSubType);
				BRIRERELUnityBridge.Instance().SendEvent(m_StartListeningEvent);
			}

			//Do fetch cache value
			if(fetchFromCache)
			{
				 // The cached value is delivered straight to this callback, even if the listener
				 // was already registered.
				 var result = GetAvailableValueForKey(key);
				 if(result.Succeeded)
				{
					callback(result);
				}
			}
		}

		public void StopListening(System.Object listener)
		{
			// This matches by the listener object itself, so it removes every entry that this
			// instance added, whatever callback each one holds.
			var lsn = new BRIRERELListener(listener.GetType().Name, null);
			// Only the lists change during this loop, not the dictionary, so iterating its pairs
			// stays valid.
			foreach(var keyPair in mListenerDictionary)
			{
				var list = keyPair.Value;
				for(int i = 0; i < list.Count; i++)
				{
					BRIRERELListener item = (BRIRERELListener)list[i];
					if (item.Name == lsn.Name && ReferenceEquals(item.Owner, listener))
					{
						list.Remove(item);
						// Stepping the index back keeps it on the element that shifted into the
						// removed slot.
						i--;
                        Debug.Log("RM: StopListen:" + item.Name);
					}
				}

				// A stop event goes out for each key whose list ends empty, including a list that
				// was already empty before this call.
				if(list.Count == 0)
				{
					uint eventSubType = BRIRERELKeyHelper.GetKeyValueByKey(keyPair.Key);
					m_StopListeningEvent.ResetSubType(eventSubType);
   					BRIRERELUnityBridge.Instance().SendEvent(m_StopListeningEvent);
				}

			}
		}

		public void StopListening(BRIRERELKeys key, System.Object listener)
		{
			var lsn = new BRIRERELListener(listener.GetType().Name, null);
			ArrayList list = null;
			if(!mListenerDictionary.TryGetValue(key, out list))
			{
				return;
			}

			// Matching needs the same type name and the very same owner object, so entries added
			// by other instances of the same type are kept.
			for(int i = 0; i < list.Count; i++)
			{
				BRIRERELListener item = (BRIRERELListener)list[i];
				if (item.Name == lsn.Name && ReferenceEquals(item.Owner, listener))
				{
					list.Remove(item);
					i--;
                    Debug.Log("RM: StopListen2:" + item.Name);
				}
			}

			// Keys are never removed from the dictionary; an emptied list stays and is reused by
			// the next StartListeningOnKey.
			if(list.Count == 0)
			{
				uint eventSubType = BRIRERELKeyHelper.GetKeyValueByKey(key);
				m_StopListeningEvent.ResetSubType(eventSubType);
				BRIRERELUnityBridge.Instance().SendEvent(m_StopListeningEvent);
			}
		}

		private class BRIRERELListener
		{
			public String Name { get; set; }
			public Action<BRIRERELResult> Callback { get; set; }
			public System.Object Owner { get; set; }

			public BRIRERELListener(String name, Action<BRIRERELResult> callback)
			{
				this.Name = name;
				this.Callback = callback;
			}

			public override int GetHashCode()
			{
				// When the name and callback hashes differ they are combined by XOR; otherwise the
				// name hash is used alone.
				int hash = Name.GetHashCode();
				if(hash != Callback.GetHashCode())
				{
					hash = hash ^ Callback.GetHashCode();
				}
				return hash;
			}

			public override bool Equals(object obj)
			{
				if(obj == null)
				{
					return false;
				}

				BRIRERELListener item = (BRIRERELListener)obj;
				// Delegate equality compares target and method, so the same method on the same
				// object counts as the same callback. Anything else falls back to reference
				// equality.
				if(item.Name == this.Name && item.Callback == this.Callback)
				{
					return true;
				}
				return base.Equals(obj);
			}
		}

		/// <summary>
		/// Maps each key to an ArrayList of BRIRERELListener, in the order they were added.
		/// </summary>
		private Dictionary<BRIRERELKeys, ArrayList> mListenerDictionary = new Dictionary<BRIRERELKeys, ArrayList>();

		//O2: listening methods

		//M3: internal implements

		private readonly BRIRERELUnityEvent m_GetEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.GetValue);
		/// <summary>
		/// One reusable event per request kind; each send resets only its subtype, so these objects
		/// are shared by every call.
		/// </summary>
		private readonly BRIRERELUnityEvent m_GetAvalialbleEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.GetAvailableValue);
		private readonly BRIRERELUnityEvent m_SetEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.SetValue);
		private readonly BRIRERELUnityEvent m_ActionEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.PerformAction);
		private readonly BRIRERELUnityEvent m_StartListeningEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.StartListening);
		private readonly BRIRERELUnityEvent m_StopListeningEvent = new BRIRERELUnityEvent(BRIRERELUnityEventType.StopListening);

		void callbackListening(BRIRERELResult param)
		{
			ArrayList list = null;
			// Updates for a key with no entry are logged and dropped, while a key with an empty
			// list is silently skipped.
			if(!mListenerDictionary.TryGetValue(param.Key, out list))
			{
                Debug.Log("RM: callbackListening " + param.Key + " Not Found!");
				return;
			}

			// Listeners are called in insertion order.
			for(int i = 0; i < list.Count; ++i)
			{
				BRIRERELListener lsn = (BRIRERELListener)list[i];
				lsn.Callback(param);
			}
		}

	}
}
