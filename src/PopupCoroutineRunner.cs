/*
 * Declares an empty MonoBehaviour component that adds no members of its own.
 */
using UnityEngine;
using static DorvaDex.AbstractManagers;
using DorvaDex;

public class PopupCoroutineRunner : MonoBehaviour 
{
}
