/*
 * Shows one of three tutorial position markers at a time and reports whether the player stands on
 * a given one.
 */
using UnityEngine;

public class TutorialPosCheckScript : MonoBehaviour
{
    public TekiAtkScript[] TutoPosCheck;

    public void TutoPosOnOff(int no)
    {
        // Needs at least three markers; any no outside 0 to 2 hides them all.
        for(int i=0; i < 3; i++)
        {
            if (i == no)
            {
                TutoPosCheck[i].gameObject.SetActive(true);
            }
            else
            {
                TutoPosCheck[i].gameObject.SetActive(false);
            }
        }
    }

    public bool CheckPlayerOn(int no)
    {
        return TutoPosCheck[no].playerInRange;
    }
}
