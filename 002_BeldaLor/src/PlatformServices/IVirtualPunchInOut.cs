/*
 * Declares settable state: an entry DateTime, a background flag and an integer difference.
 */
using System;
using Xamarin.Forms;

namespace BeldaLor.PlatformServices
{
    public interface IVirtualPunchInOut
    {
        DateTime DateTimeEnter {get;set;}
        Boolean InBackGround {get;set;}
        int DiffEnterExitBack { get;set;}
    }
}
