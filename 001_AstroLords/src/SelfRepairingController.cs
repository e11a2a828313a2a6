/*
 * Decides whether a failed server command should offer self-repair, which applies only to a
 * MISSION_NOT_FOUND error on four commands. Perform sends an erase-interaction request and passes
 * the caller's OnResponse along with the internal handler. That handler shows a localized popup
 * with the repaired mission count, then waits five seconds and requests a full resync.
 */
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using UnityEngine;

public class SelfRepairingController
{
	public static bool SelfRepairingShouldBeShown(ServerCommand cmd, string errorString)
	{
		// Any other error string, including null, returns false before the command is checked.
		if (errorString != "MISSION_NOT_FOUND")
		{
			return false;
		}

		switch (cmd)
		{
			case ServerCommand.ServerReady:
			case ServerCommand.MissionCreateLordsRelocation:
			case ServerCommand.MissionCreateAssistance:
			case ServerCommand.MissionCreateRobbery:
				return true;
			default:
				return false;
		}
	}

	public static void Perform(NetworkCommandsProcessor.SendToServerResponseDelegate OnResponse)
	{
		var cmd = new CommandData(ServerCommand.MissionEraseInteraction);
		NetworkCommandsProcessor.SendToServer(cmd, OnEraseInteractionResponse, OnResponse);
	}

	private static void OnEraseInteractionResponse(CommandData responseData, CommandData requestData)
	{
		var missions = responseData.GetInt("missions");
		var noMissionsRepaired = missions == 0;
		string popup_text;
		if (noMissionsRepaired)
		{
			popup_text = AstroLordsLocalization.getValue("NO_BAD_MISSIONS");
		}
		else
		{
			// With missions = 3, the count fills the placeholder in the localized template.
			popup_text = string.Format(AstroLordsLocalization.getValue("REPAIRED_MISSIONS_WITH_COUNT"), missions);
		}
		
		PopUpController.Instance.showAlertWithMessageKey(popup_text);

		// The coroutine is started on a shared MonoBehaviour because this static class has none of
		// its own.
		MonoBehaviourInstance.Instance.StartCoroutine(WaitAndSendUpdateEverything(5.0f));

		Debug.Log("ERASE INTERACTION SUCCESS = " + responseData.GetBool("success"));
	}

	private static IEnumerator WaitAndSendUpdateEverything(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		SyncCommand.SendUpdateEverything();
	}
}
