/*
 * Flips and pulses the object's local scale in a loop. It steps through four mirror quadrants
 * (+x+y, −x+y, −x−y, +x−y), each first at size 1 and then at 1.5, holding each step 0.04 s. One
 * full cycle takes 0.32 s.
 */
using UnityEngine;
using System.Collections;

public class Effect_Buff_1504 : MonoBehaviour
{
    Vector3 scale1 = new Vector3(1f, 1f, 0f);
    Vector3 scale2 = new Vector3(1f, 1f, 0f) * 1.5f;
    Vector3 scale3 = new Vector3(-1, 1, 0f);
    Vector3 scale4 = new Vector3(-1, 1, 0f) * 1.5f;
    Vector3 scale5 = new Vector3(-1, -1, 0f) ;
    Vector3 scale6 = new Vector3(-1, -1, 0f) * 1.5f;
    Vector3 scale7 = new Vector3(1, -1, 0f);
    Vector3 scale8 = new Vector3(1, -1, 0f) * 1.5f;

    void Awake()
    {
        // Awake runs once, so deactivating the object stops the coroutine and it does not restart
        // on reactivation.
        StartCoroutine(AutoRot());
    }

    IEnumerator AutoRot()
    {
        // Z scale is 0 in every step, which flattens the object in depth.
        while (true)
        {
            transform.localScale = scale1;
            yield return new WaitForSeconds(0.04f);
            transform.localScale = scale2;
            yield return new WaitForSeconds(0.04f);
            transform.localScale = scale3;
            yield return new WaitForSeconds(0.04f);
            transform.localScale = scale4;
            yield return new WaitForSeconds(0.04f);
            transform.localScale = scale5;
            yield return new WaitForSeconds(0.04f);
            transform.localScale = scale6;
            yield return new WaitForSeconds(0.04f);
            transform.localScale = scale7;
            yield return new WaitForSeconds(0.04f);
            transform.localScale = scale8;
            yield return new WaitForSeconds(0.04f);
        }
    }
}
