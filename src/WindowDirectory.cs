/*
 * Declares an empty MonoBehaviour named WindowDirectory with no fields or methods.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;
using Debug = UnityEngine.Debug;
using TMPro;

public class WindowDirectory : MonoBehaviour
{
    }
