/*
 * Each time the object is enabled, sets its Text to prependText, then the localized string for id,
 * then appendText.
 */
using UnityEngine.UI;
using UnityEngine;

public class Localization : MonoBehaviour {
    public string id;
    public string prependText, appendText;

    Text label;
	LocalizeManager LM;

    string str;

	void Awake() {
		label = GetComponent<Text>();
		LM = LocalizeManager.Instance;
	}

    private void OnEnable()
    {
        // A missing id leaves str null, so only the prepend and append text show.
        LM.localized.TryGetValue(id, out str);
        label.text = prependText + str + appendText;
    }
}
