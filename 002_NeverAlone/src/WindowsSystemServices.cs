/*
 * A SystemServices subclass with only an empty constructor.
 */
using UnityEngine;
using MIVIRO;

public class WindowsSystemServices : SystemServices
{
    public WindowsSystemServices()
    {
    }
};
