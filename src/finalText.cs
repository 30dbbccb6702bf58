/*
 * Copies the public win and lose flags into the Animator's bool parameters every frame.
 */
using UnityEngine;

public class finalText : MonoBehaviour
{
    Animator anim;
    public bool win;
    public bool lose;

	void Start ()
    {
        anim = GetComponent<Animator>();
	}
	
	void Update ()
    {
        anim.SetBool("win", win);
        anim.SetBool("lose", lose);
	}
}
