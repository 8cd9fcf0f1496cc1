/*
 * Two storage names, exposed read-only so callers can check a name against them.
 */
using System.Collections.Generic;

namespace BeldaLor.PlatformServices
{
    public static class SaveFileConsts
    {
        public static readonly IReadOnlyCollection<string> VALID_STORAGE_NAMES = new List<string>() { "Reports", "Payslips" };
    }
}
