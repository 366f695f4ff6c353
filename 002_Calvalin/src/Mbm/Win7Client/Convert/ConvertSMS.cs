/*
 * Declares the ConvertSMS class in Calvalin.Mbm.Converter; the class has no members.
 */
using System;
using MbnApi;

namespace Calvalin.Mbm.Converter
{
    class ConvertSMS
    {
    }
}
