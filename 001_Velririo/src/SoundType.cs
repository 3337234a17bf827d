/*
 * Sound categories: effects, music, voice-overs and UI sounds.
 */
using UnityEngine;

public enum SoundType
{
    Effect,
    Music,
    VoiceOver,
    UI
}
