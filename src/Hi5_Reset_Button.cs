/*
 * Handles glove events aimed at this button's own object. A clap turns it gray and broadcasts one
 * object-reset message, and a poke turns it red. isTrigger holds back further reset messages until
 * Update has counted cd down to zero.
 */
using Hi5_Interaction_Core;
using Hi5_Interaction_Interface;

using UnityEngine;

public class Hi5_Reset_Button : Hi5_Interface_Button {
	float cd = 0.8f;
	bool isTrigger = false;
	public override void MessageFun(string messageKey, object param1, object param2)
	{ 
		if(messageKey.CompareTo(Hi5_Interaction_Core.Hi5_Glove_Interaction_Message.Hi5_MessageMessageKey.messageObjectEvent) == 0)
		{
			Hi5_Interaction_Core.Hi5_Glove_Interaction_Object_Event_Data obj = param1 as Hi5_Interaction_Core.Hi5_Glove_Interaction_Object_Event_Data;
			if (obj.mObjectId == ObjectItem.idObject) 
			{

				if (obj.mEventType == Hi5_Interaction_Core.EEventObjectType.EClap) 
				{
					ObjectItem.ChangeColor (Color.gray);
					if (!isTrigger) {
						Hi5_Interaction_Message.GetInstance ().DispenseMessage (Hi5_Interaction_Core.Hi5_MessageKey.messageObjectReset, null, null, null, null);
						isTrigger = true;
					}
				}
				else if(obj.mEventType == Hi5_Interaction_Core.EEventObjectType.EPoke)
				{
					ObjectItem.ChangeColor(Color.red);
				}
			}
		}
	}

	void Update()
	{
		base.Update ();

		if (isTrigger)
		{
			cd -= Time.deltaTime;
			if (cd <= 0) 
			{
				// Later cooldowns last 0.5 s, since cd is reset to 0.5 here and not to its
				// starting 0.8.
				cd = 0.5f;
				isTrigger = false;
			}
		}
	}
} 
