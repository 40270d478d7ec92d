/*
 * A dialog type with no behaviour of its own, so GetDialog can find it as "FBloginDialog".
 */
using UnityEngine;

public class FBloginDialog : DialogsParent {
}
