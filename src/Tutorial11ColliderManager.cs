/*
 * Click target for one field in tutorial 11; it passes its fieldId to the tutorial 11 manager.
 */
using UnityEngine;

public class Tutorial11ColliderManager : MonoBehaviour
{
    public Tutorial11Manager manager11;
    public int fieldId;
    
    void OnClick()
    {
        this.manager11.FieldClicked(this.fieldId);
    }
}
