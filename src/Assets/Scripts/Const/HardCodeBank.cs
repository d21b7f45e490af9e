/*
 * Exposes two mutable static float rates, one daily for deposits and one for loans.
 */
using UnityEngine;

public class HardCodeBank
{
    public static float DayDepositeInterest = 0.001f;
    public static float DayLoanInterest = 0.005f;
}
