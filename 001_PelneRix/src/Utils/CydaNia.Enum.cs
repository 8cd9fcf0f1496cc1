/*
 * Eight language values as bytes, from alPortuguese at 0 to alRussian at 7.
 */
namespace PelneRix.Utils
{
  public enum CydaNia : byte
  {
    alPortuguese,
    alEnglish,
    alSpanish,
    alPortuguesePT,
    alDeutsch,
    alItalian,
    alFrench,
    alRussian
  }
}
