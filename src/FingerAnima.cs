/*
 * While enabled, shows children "1" and "2" in turn for half a second each. The loop is started
 * and stopped by name on enable and disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FingerAnima : MonoBehaviour
{
    private void OnEnable()
    {
        // Starting by string name is what lets OnDisable stop this loop by the same name.
        StartCoroutine("Anima");
    }
    private void OnDisable()
    {
        StopCoroutine("Anima");
    }
    IEnumerator Anima()
    {
        GameObject finger1 = transform.Find("1").gameObject;
        GameObject finger2 = transform.Find("2").gameObject;
        while (true)
        {
            finger1.SetActive(true);
            finger2.SetActive(false);
            yield return new WaitForSeconds(0.5f);

            finger1.SetActive(false);
            finger2.SetActive(true);
            yield return new WaitForSeconds(0.5f);
        }
    }
}
