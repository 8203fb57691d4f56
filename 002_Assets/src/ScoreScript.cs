/*
 * Shows the public Score in a TextMeshPro label and plays animator states for score changes, game
 * over and restart.
 */
using UnityEngine;
using TMPro;
using Assets.Scripts.Extentions;

public class ScoreScript : MonoBehaviour 
{

	public int Score;
	private int ShownScore;

	private TextMeshProUGUI text;
	private Animator _animScore;

    public static ScoreScript Instance;

	// Use this for initialization
	void Start () 
	{
        Instance = this;

        text = GetComponent<TextMeshProUGUI>();
		_animScore = gameObject.GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Other code only sets Score; each frame a change refreshes the text and replays "Blink"
		// once.
		if (Score != ShownScore) 
		{
			text.text = "" + Score;
			ShownScore = Score;
			_animScore.Play ("Blink");
		}

	}

	public void GameOver()
	{
        // Chooses the game-over animation by the camera's portrait or landscape orientation.
        if (MonoSingleton<GameController>.Instance.CameraScript.IsPortrait)
        {
            _animScore.Play("GameOver");
        }
        else
        {
            _animScore.Play("GameOverLandscape");
        }
    }

    public void GameRestart()
	{
		_animScore.Play ("Idle");
	}
}
