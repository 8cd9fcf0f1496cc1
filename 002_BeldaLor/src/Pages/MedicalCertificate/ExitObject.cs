/*
 * Declares a callback that takes no arguments and returns a Task yielding a Boolean.
 */
using System;
using System.Threading.Tasks
    ;
namespace BeldaLor.Pages.MedicalCertificate
{
    public delegate Task<Boolean> ExitObject();
}
