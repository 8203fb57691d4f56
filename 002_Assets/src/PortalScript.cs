/*
 * Teleports the player after they stay inside the trigger for _activationTimout seconds. Entering
 * starts the countdown and shows the activation bar. Leaving cancels the countdown and refills it.
 * Update fires the teleport once when the countdown runs out, then closes the portal. OnEnable
 * opens the portal, and a portal with _isFrom set closes again two seconds later.
 */
using Assets.Scripts;
using Assets.Scripts.Enviroment;
using Assets.Scripts.Extentions;
using Assets.Scripts.Game;
using Assets.Scripts.Services;
using UnityEngine;

public class PortalScript : MonoBehaviour {
    [SerializeField]
    private bool _activation;

    [SerializeField]
    private float _activationTimout;

    [SerializeField]
    private float _activationTimer;

    [SerializeField]
    private WorldName _worldName;

    [SerializeField]
    private bool _isFrom;

    private Animator _animator;

    // Use this for initialization
    void Start() {
        gameObject.AddComponent<DayNightSpritesController>();
    }

    // Update is called once per frame
    void Update() {
        if (_activation) {
            _activationTimer -= Time.deltaTime;

            // The teleport is skipped if the game is over. The portal still closes, and
            // _activation is cleared so this block runs once per entry.
            if (_activationTimer <= 0) {
                if (!GameController.Instance.isGameOver) {
                    LevelController.Instance.TeleportationBegining(_worldName);
                }

                _animator.Play("Close");
                
                if (!GameData.Settings.IsSoundsTurnedOff) {
                    GetComponent<AudioSource>().Play();
                }

                _activation = false;
            }
        }
    }

    void OnTriggerEnter2D(Collider2D myTrigger) {
        if (myTrigger.gameObject.layer == (int)Layer.Player) {
            _activation = true;
            _activationTimer = _activationTimout;
            TeleportActivationBar.Activation();
        }
    }

    void OnTriggerExit2D(Collider2D myTrigger) {
        if (myTrigger.gameObject.layer == (int)Layer.Player) {
            _activation = false;
            _activationTimer = _activationTimout;
            TeleportActivationBar.Deactivation();
        }
    }

    public void OpenPortal() {
        _animator.Play("Open");

        if (!GameData.Settings.IsSoundsTurnedOff) {
            // The open sound starts 0.6 s after the open animation, through the shared coroutine
            // holder.
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(0.6f, () => {
                GetComponent<AudioSource>().Play();
            });
        }
    }

	void OnEnable ()
	{
	    // The animator is fetched here because OnEnable runs before Start and OpenPortal needs it
	    // immediately.
	    _animator = GetComponent<Animator>();
		if (_isFrom) {
		    OpenPortal();
            MonoSingleton<CoroutinesHolder>.Instance.AfterSeconds(2f, () => {
                _animator.Play("Close");
            }); 
        }
	    else if (!_isFrom) {
	        OpenPortal();
	    }
	}
}
