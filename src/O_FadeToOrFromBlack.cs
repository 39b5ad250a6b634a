/*
 * Declares an empty MonoBehaviour with no fields, state or behaviour.
 */
using UnityEngine;

public class O_FadeToOrFromBlack : MonoBehaviour
{
}
