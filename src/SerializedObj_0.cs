/*
 * Holds an id and a list of objects, both set in the Inspector.
 */
using UnityEngine;

    public class SerializedObj_0 : MonoBehaviour
    {
        [SerializeField] private int id;
        [SerializeField] private GameObject[] targets;
    }
