/*
 * Declares a MonoBehaviour that adds no fields or methods.
 */
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
}
