/*
 * Shows queued text messages one at a time. NewMessage queues a message unless an identical one is
 * already waiting. A coroutine counts down showTimer each frame; when it expires, the panel fades
 * out and the oldest message is shown and removed for showRate seconds.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class InfoMessageUI : MonoBehaviour
{
    public static InfoMessageUI instance;

    public List<string> messages;

    public float showTimer;
    public float showRate;

    public Text messageField;
    public Image messageBack;

    private void Awake() {
        instance = this;
    }

    private void Start() {
        StartCoroutine(ShowMessageOnReady());
    }

    private void Update() {
        
    }

    public void NewMessage(string addMessage) {
        // Duplicates are checked only against the queue, so the message currently on screen can be
        // queued again.
        if(!CheckMessage(addMessage))
            messages.Add(addMessage);
    }

    private IEnumerator ShowMessageOnReady() {
        while (true) {
            yield return null;
            if (showTimer > 0) {
                showTimer -= Time.deltaTime;
            } else {

                messageField.DOFade(0, 0.25f);
                messageBack.DOFade(0, 0.25f);

                // With an empty queue the panel stays hidden, and this fade-and-wait repeats every
                // 0.25 s until a message arrives.
                yield return new WaitForSeconds(0.25f);

                if (messages.Count > 0) {
                    showTimer = showRate;
                    messageField.text = messages[0];
                    messageBack.DOFade(0.65f, 0.25f);
                    messageField.DOFade(1f, 0.25f);
                    messages.Remove(messages[0]);

                }

            }


        }
    }

    public bool CheckMessage(string searchMessage) {
        bool result = false;

        for (int i = 0; i < messages.Count; i++) {
            if (searchMessage == messages[i]) {
                result = true;
                break;
            }
        }

        return result;
    }
}
