using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    public Text targetText;
    public string textID;
    
    // Start is called before the first frame update
    void Start()
    {
        if (targetText == null)
        {
            targetText = GetComponent<Text>();
        }
        // Start and OnEnable both set the text; OnEnable runs first on the first activation, and
        // later activations pick up a changed language.
        targetText.text = LangController.instance.GetText(textID);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnEnable()
    {
        if (targetText == null)
        {
            targetText = GetComponent<Text>();
        }
        targetText.text = LangController.instance.GetText(textID);
    }
}
