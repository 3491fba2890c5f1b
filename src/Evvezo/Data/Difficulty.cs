/*
 * Five difficulty levels, with explicit values from 0 to 4.
 */
namespace Evvezo.Data
{
    public enum Difficulty
    {
        SuperEasy = 0,
        Easy = 1,
        Normal = 2,
        Advanced = 3,
        SuperHard = 4
    }
}
