/*
 * Declares an empty class whose only member is an empty constructor.
 */
using UnityEngine;
using XLua;

public class UiBase
{
    public UiBase()
    {
              

    }


   }
