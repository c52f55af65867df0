using System.Collections.Generic;
using UnityEngine;

public class AssistentText : MonoBehaviour
{
    public List<AssistentUI.AssistMessage> newMessages;

    // Start is called before the first frame update
    void Start()
    {
        // Runs in Start so AssistentUI.instance has already been set in its Awake; the messages
        // are appended to the shared queue.
        AssistentUI.instance.ShowOneMessage(newMessages);
        // The trigger object is removed after one second; the queued copies stay in
        // AssistentUI.messages.
        Destroy(gameObject, 1f);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
