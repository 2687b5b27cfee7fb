/*
 * OSXSystemServices only calls the base constructor and adds no behaviour.
 */
using MIVIRO.IO;
using UnityEngine;

public class OSXSystemServices : SystemServices
{
    public OSXSystemServices() : base()
    {
    }
}
