/*
 * Click target for one field in tutorial 41; it passes its fieldId to the tutorial 41 manager.
 */
using UnityEngine;

public class Tutorial41ColliderManager : MonoBehaviour
{
    public Tutorial41Manager manager41;
    public int fieldId;
    
    void OnClick()
    {
        this.manager41.FieldClicked(this.fieldId);
    }
}
