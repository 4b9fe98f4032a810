/*
 * Bridges the Bastion core to the driver. It subscribes to the core's event and device-state
 * notifiers, turns each event record, cleared state and state change into a BastionMessage, and
 * raises NewMessage with it. It also sends control actions to the device manager. Construct it
 * with a non-null core and call Initialize before ControlDevice, because only Initialize sets the
 * device manager. NewMessage handlers run synchronously inside the core's callback.
 */
using Jaldevan.Bastion.Com;
using TelnoLio.Addons.NDebug.Common;
using System;

namespace OPCUASrvDriver {

    /// <summary>
    /// One notification for a device SDN. For Event messages only Event is filled, for State
    /// messages only State is filled, and for ClearState messages both stay null.
    /// </summary>
    public class BastionMessage
	{
		public int SDN {
			get;
			set;
		}
		public DateTime Time {
			get;
			set;
		}
		public MessageType MessageType {
			get;
			set;
		}
		public int? EventPriority {
			get;
			set;
		}
		public int? EventType {
			get;
			set;
		}
		public DeviceEvent Event {
			get;
			set;
		}
		public DeviceStateEntry State {
			get;
			set;
		}
    }

    public class BastionConnection : TelnoLio.Bastion.SubCores._IBEventSubCore, TelnoLio.Bastion.SubCores._IBDevicesStateNotifier {
		private readonly IBCore _core;
		
		private IBDeviceManager _devMan;

		public event Action<BastionMessage> NewMessage;

		public BastionConnection(IBCore core) {
			
			if (core == null) {
				throw new ArgumentNullException(nameof(core));
			}

			this._core = core;
		}

		/// <summary>
		/// Registers this instance with both the event manager and the device manager, so the core
		/// can call OnNewEvent, OnClearState and OnState.
		/// </summary>
		public void Initialize() {
            ((_core.EventManager) as TelnoLio.Bastion.SubCores.IBEventSubCore).Subscribe(this);
            ((_core.DeviceManager) as TelnoLio.Bastion.SubCores.IBDevicesStateNotifier).Subscribe(this);
            _devMan = _core.DeviceManager;
		}

		public void OnNewEvent(IBMsgRecord aEvent) {
			
			// Builds the Parameters text. It stays empty when FULLCARDCODE is empty, and person
			// fields are added only for IBMsgInfo records. For example, FULLCARDCODE "A1" with
			// only Name "N" set gives "fullcardcode=A1;name=N;passtype=" followed by the pass
			// type.
			string eventParams = string.Empty;
			
			if(!String.IsNullOrEmpty(aEvent.FULLCARDCODE))
            {
				eventParams +=  "fullcardcode=" + aEvent.FULLCARDCODE;
                var msg = aEvent as IBMsgInfo;
                if (msg != null)
                {
                    var pers = msg.PersInfo;
                    if (!String.IsNullOrEmpty(pers.Name))
                    {
                        eventParams += ";name=" + pers.Name;
                    }
                    if (!String.IsNullOrEmpty(pers.FirstName))
                    {
                        eventParams += ";firstname=" + pers.FirstName;
                    }
                    if (!String.IsNullOrEmpty(pers.SecondName))
                    {
                        eventParams += ";secondname=" + pers.SecondName;
                    }
                    eventParams += ";passtype=" + pers.PassType.ToString(); 
                }                
			}

			// Text, EventPriority and EventType are null when the record is not an IBMsgInfo. The
			// record's state is copied into a new DeviceStateEntry only when present.
			// AdditionalParams is always built.
			var msgEvent = new BastionMessage {
				SDN = aEvent.SDN,
				Time = aEvent.Time ,
				MessageType = MessageType.Event,
				Event = new DeviceEvent {
					CardNo = aEvent.CardNo,
					CARDNO3Byte = aEvent.CARDNO3Byte,
					Code = aEvent.Code,
					Text = (aEvent as IBMsgInfo)?.PreparedText,
					DetectedStr = aEvent.DetectedStr,
					ExtDouble = aEvent.ExtDouble,
					ExtInt = aEvent.ExtInt,
					ExtStr1 = aEvent.ExtStr1,
					ExtStr2 = aEvent.ExtStr2,
					FULLCARDCODE = aEvent.FULLCARDCODE,
					MessageId = aEvent.MessageId,
					PinCode = aEvent.PinCode,
					SDN = aEvent.SDN,
					SiteCode = aEvent.SiteCode,
					State = (aEvent.State != null) ? new DeviceStateEntry {
						Code = aEvent.State.Code,
						Id = aEvent.State.Id,
						Time = aEvent.State.Time,
					} : null,
					Time = aEvent.Time,
					UserName = aEvent.UserName,
					VPath = aEvent.VPath,

					AdditionalParams = $"detectedstr={aEvent.DetectedStr};extdouble={aEvent.ExtDouble};extint={aEvent.ExtInt};extstr1={aEvent.ExtStr1};extstr2={aEvent.ExtStr2}",
					Parameters = eventParams
				},
				EventPriority = (int?)(aEvent as IBMsgInfo)?.Priority,
				EventType = (int?)(aEvent as IBMsgInfo)?.MsgType
			};

			NewMessage?.Invoke(msgEvent);
		}

		public void OnConfirmEvent(IBMsgRecord aEvent) {
		}

		/// <summary>
		/// There is no state object here, so the message carries only the SDN and the local receive
		/// time.
		/// </summary>
		public void OnClearState(IBSubDevice aDevice) {
			
			var message = new BastionMessage {
				SDN = aDevice.SDN,
				Time = DateTime.Now,
				MessageType = MessageType.ClearState,
				State = null,
				Event = null,
				EventPriority = null,
				EventType = null
			};

			NewMessage?.Invoke(message);
		}

		public void OnState(IBSubDevice aDevice, IBState aState) {
			
			// A null state still produces a State message, timed by the local clock and with State
			// left null.
			var stateMessage = new BastionMessage {
				SDN = aDevice.SDN,
				Time = (aState != null) ? aState.Time : DateTime.Now,
				MessageType = MessageType.State,
				State = (aState != null) ? new DeviceStateEntry {
					Code = aState.Code,
					Id = aState.Id,
					Time = aState.Time,
				} : null,
				EventPriority = null,
				EventType = null
			};

			NewMessage?.Invoke(stateMessage);
		}

		/// <summary>
		/// Sends the action with an empty third argument and the default control source, and passes
		/// AParamValue through unchanged.
		/// </summary>
		public void ControlDevice(int ASDN, int AAction, string AParamValue) {
			this._devMan.ControlDevice(ASDN, AAction, "", TControlSource.IC_SOURCE_DEFAULT, AParamValue);
		}
	}
}
