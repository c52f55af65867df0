/*
 * Pulses an image's alpha between 0.25 and 1 without end. Each 2 s fade is followed by a 3 s wait,
 * so each level holds for about 1 s in a 6 s cycle.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ImageRefade : MonoBehaviour
{
    public Image targetImage;
    
    private void Start() {
        StartCoroutine(ReFade());
    }

    private void Update() {
        
    }

    private IEnumerator ReFade() {
        while (true) {
            targetImage.DOFade(0.25f, 2f);
            yield return new WaitForSeconds(3f);
            targetImage.DOFade(1f, 2f);
            yield return new WaitForSeconds(3f);
        }
    }
}
