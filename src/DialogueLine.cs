/*
 * Serializable pair of a speaker asset and one line of text.
 */
using System;

[Serializable]
public class DialogueLine
{
    public Speaker speaker;
    public string dialogue;
}
