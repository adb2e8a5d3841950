using UnityEngine;

/////////////////////////
// Kleine Anleitung mit Beispiel
/////////////////////////
// 1. neues Objekt hinzufügen (z.B. CoinSpawner)
// 2. neues Skript erstellen, von diesem hier ableiten (z.B. CoinSpawnerScript : TutorialBaseScript)
// 3. fehlende Methoden impelementieren
// 4. Objekt in der Szene mit dem Skript verbinden
public abstract class TutorialBaseScript : MonoBehaviour {

	protected bool isStarted;
	
	public abstract void StopTutorial();

	public void StartTutorial()
	{
		isStarted = true;
	}
}
