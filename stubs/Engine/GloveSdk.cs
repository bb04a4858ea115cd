// Stand-in for the Hi5 glove SDK's interaction part (Hi5_Interaction_Core, Hi5_Interaction_Interface):
// a message bus that hands each dispensed message to the registered receivers, the interaction
// item (id and colour), the object event data and keys, and the button base that registers its
// MessageFun and finds the item on its object. Written from the scripts' calls, not the SDK.
// Also SteamVR (Valve.VR), Hi5 and HiveStudios.Plugins: imported by scripts, nothing used.
using System;
using System.Collections.Generic;
using UnityEngine;
using Hi5_Interaction_Core;

namespace Hi5_Interaction_Core
{
    public enum EEventObjectType { EClap, EPoke }

    public class Hi5_Glove_Interaction_Object_Event_Data
    {
        public int mObjectId;
        public EEventObjectType mEventType;
    }

    public class Hi5_Glove_Interaction_Message
    {
        public class Hi5_MessageMessageKey
        {
            public const string messageObjectEvent = "messageObjectEvent";
        }
    }

    public class Hi5_MessageKey
    {
        public const string messageObjectReset = "messageObjectReset";
    }

    public class Hi5_Interaction_Message
    {
        private static Hi5_Interaction_Message instance;
        private readonly List<Action<string, object, object>> receivers = new List<Action<string, object, object>>();

        public static Hi5_Interaction_Message GetInstance() => instance ??= new Hi5_Interaction_Message();

        public void RegisterMessage(Action<string, object, object> receiver) => receivers.Add(receiver);

        public void DispenseMessage(string key, object param1, object param2, object param3, object param4)
        {
            receivers.RemoveAll(r => Engine.IsDestroyed(r.Target));
            foreach (Action<string, object, object> receiver in receivers.ToArray())
                receiver(key, param1, param2);
        }
    }

    /// <summary>An object the hands interact with.</summary>
    public class Hi5_Glove_Interaction_Item : MonoBehaviour
    {
        public int idObject;
        public Color color = Color.white;
        public void ChangeColor(Color newColor) => color = newColor;
    }
}

namespace Hi5_Interaction_Interface
{
    public class Hi5_Interface_Button : MonoBehaviour
    {
        protected Hi5_Glove_Interaction_Item ObjectItem;

        protected void Awake()
        {
            ObjectItem = GetComponent<Hi5_Glove_Interaction_Item>();
            Hi5_Interaction_Message.GetInstance().RegisterMessage(MessageFun);
        }

        public virtual void MessageFun(string messageKey, object param1, object param2) { }

        protected void Update() { }
    }
}

// Imported by scripts, nothing used: one empty type each.
namespace Hi5 { public class Hi5Placeholder { } }
namespace HiveStudios.Plugins { public class PluginsPlaceholder { } }
namespace Valve.VR { public class SteamVRPlaceholder { } }
