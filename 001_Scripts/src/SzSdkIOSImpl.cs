/*
 * Subclasses AbsSzSdk without overriding anything, so every call falls through to the base class's
 * empty defaults.
 */
using UnityEngine;

public class SzSdkIOSImpl : AbsSzSdk{
}
