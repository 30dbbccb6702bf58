/*
 * Drives a settings button: its second child toggles setb, which Update copies into the Animator's
 * setb bool every frame. ShowExitUI toggles exitUI, and that toggle is shared by Escape in menuSc
 * and, when child 0 has more than two children, by child 0's first button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class setBtn : MonoBehaviour
{
    public GameObject exitUI;
    Animator anim;
    bool setb, exit;

    void Start()
    {
        anim = GetComponent<Animator>();

        transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            sound.sd.PlayClick();
            setb = !setb;
        });

        if (transform.GetChild(0).childCount > 2)
        {
            transform.GetChild(0).GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
            {
                ShowExitUI();
            });
        }
    }

    void Update()
    {
        anim.SetBool("setb", setb);
    }

    public void ShowExitUI()
    {
        exit = !exit;

        sound.sd.PlayClick();

        exitUI.SetActive(exit);
    }
}
