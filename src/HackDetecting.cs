/*
 * Starts two anti-cheat detectors on wake. If either reports cheating, a warning dialog is shown,
 * and closing it quits the application.
 */
using UnityEngine;
using CodeStage.AntiCheat.Detectors;

public class HackDetecting : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		InjectionDetector.StartDetection(OnCheaterDetected);
		ObscuredCheatingDetector.StartDetection(OnCheaterDetected);

	}

void OnCheaterDetected (){
        MobileNativeMessage msg = new MobileNativeMessage("Внимание", "Обнаружена попытка взлома игры.","Выход");
        msg.OnComplete += ExitGame;


    }

public void ExitGame() {
        Application.Quit();
    }
}
