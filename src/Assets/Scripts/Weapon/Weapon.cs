/*
 * Declares Weapon as an empty MonoBehaviour with no fields or behavior.
 */
using System.Xml.Serialization;
using UnityEngine;

public class Weapon : MonoBehaviour {}
