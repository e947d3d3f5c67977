/*
 * Defines a trigger region of one of three types; when an object tagged Player enters it, each bot
 * in the game manager's opponent manager is told the area type.
 */
using UnityEngine;


public class BotTriggerArea : MonoBehaviour 
{

    public enum AreaTypes { TopHideArea, BottomHideArea, ShotArea };
    public AreaTypes AreaType;
    GameManager gameManagerObj;

    void Start()
    {
       GameObject  gameManObj = GameObject.Find("GameManagerObj");

       if(gameManObj != null)
       {
            gameManagerObj = gameManObj.GetComponent<GameManager>();
       }
    }
    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player" && gameManagerObj != null)
        {
            foreach(var eachBot in gameManagerObj.opponentManager.CurrentBots)
	            eachBot.PlayerAreaChanged(AreaType);
        }
    }
}
