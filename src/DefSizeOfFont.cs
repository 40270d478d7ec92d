/*
 * Holds one inspector-set integer, size, and has no behaviour of its own.
 */
using UnityEngine;

public class DefSizeOfFont : MonoBehaviour
{
    public int size;
}
