/*
 * Plain data holder with one bonus flag and three integer fields.
 */
using Amf;

public class DailyBonus 
{
    public bool isBonus;
    public int consecutive;
    public int cs_bonus;
    public int fr_bonus;
}
