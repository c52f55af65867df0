/*
 * Plays the music and button-click sounds, gated by PlayerStats settings. Both music sources play
 * together, and MainTheme and BattleTheme crossfade their volumes over one second. Other scripts
 * reach it through the static instance.
 */
using DG.Tweening;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public static AudioController instance;
    public AudioSource buttonClick;
    public AudioSource mainMusic;
    public AudioSource battleMusic;

    private void Awake()
    {
       instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        Play();
    }

    public void Play()
    {
        if(PlayerStats.instance.enableMusic)
        {
            mainMusic.Play();
            battleMusic.Play();
            MainTheme();
        }
    }

    public void Stop()
    {
        // Acts only when music is already disabled, so calling it while music is enabled does
        // nothing.
        if(!PlayerStats.instance.enableMusic)
        {
            mainMusic.Stop();
            battleMusic.Stop();
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ButtonClk()
    {
        if(PlayerStats.instance.enableEffects)
        {
            // PlayOneShot lets quick repeated clicks overlap instead of cutting each other off.
            buttonClick.PlayOneShot(buttonClick.clip); 
        }        
    }

    public void MainTheme()
    {
        if (PlayerStats.instance.enableMusic)
        {
            battleMusic.DOFade(0, 1);
            mainMusic.DOFade(1, 1);
        }
    }

    public void BattleTheme()
    {
        if (PlayerStats.instance.enableMusic)
        {
            mainMusic.DOFade(0, 1);
            // Play restarts the battle track from its beginning before it fades in.
            battleMusic.Play();
            battleMusic.DOFade(1, 1);
        }
    }
}
