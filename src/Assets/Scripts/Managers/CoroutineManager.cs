/*
 * Declares CoroutineManager as a subclass of DDOLSingleton<CoroutineManager> with no members of
 * its own.
 */
using UnityEngine;

public class CoroutineManager : DDOLSingleton<CoroutineManager>
{

}
