/*
 * Forwards its stored game ID to the Download_Manager's game switch.
 */
using UnityEngine;

public class ChangeGame : MonoBehaviour {

    public  Download_Manager DM;
    public int ID;
	
	public void ChangGame ()
    {
        DM.ChangGame(ID);
	}
}
