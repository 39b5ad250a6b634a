using UnityEngine;
using UnityEngine.UIElements;

public class L_UIScript : MonoBehaviour
{
    Label dialogue;
    // Start is called before the first frame update
    void Start()
    {
        var root = GetComponent<UIDocument>().rootVisualElement;
        // Q returns null if the document has no Label named T_Dialogue.
        dialogue = root.Q<Label>("T_Dialogue");
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
