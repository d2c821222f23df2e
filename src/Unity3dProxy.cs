/*
 * Receives high score replies through its handler methods, looks up the Highscores-tagged object
 * on each call, and passes the data on prefixed with "Retrieved: ". The static fields start as the
 * string "null".
 */
using UnityEngine;

public class Unity3dProxy : MonoBehaviour
{
    public static string gameIdToLoad = "null";
    public static string userNameToSend = "null";
    private Highscores highscores;

    void onSubmitHighScore(string scoreData)
    {
        highscores = GameObject.FindGameObjectWithTag("Highscores").GetComponent<Highscores>();
        highscores.OnHighscoreSubmitted("Retrieved: " + scoreData); 
    }

    void onLoadHighScores(string scoreData)
    {
        highscores = GameObject.FindGameObjectWithTag("Highscores").GetComponent<Highscores>();
        highscores.OnHighscoresRetrieved("Retrieved: " + scoreData);        
    }
}
