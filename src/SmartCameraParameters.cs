/*
 * Defines the typed parameter contracts a camera exposes. Float and integer parameters carry a
 * range and a step, enum parameters list their allowed strings, and SetValue reports whether the
 * device accepted the value. MindVisCamera's setCameraParameter chooses how to parse input by
 * which of these interfaces a parameter implements.
 */
using System.Collections.Generic;

namespace SmartCamera
{
    public interface IBooleanParameter
    {
        bool GetValue();

        bool SetValue(bool value);
    }

    public interface ICommandParameter
    {
        void Execute();
    }

    public interface IEnumParameter
    {
        IEnumerable<string> AllValues { get; }

        bool SetValue(string value);

        string GetValue();
    }

    public interface IFloatParameter
    {
        double Max { get; }

        double Min { get; }

        double Increment { get; }

        double GetValue();

        bool SetValue(double value);
    }

    public interface IIntegerParameter
    {
        long Max { get; }

        long Min { get; }

        long GetValue();

        bool SetValue(long value);

        long Increment { get; }
    }

    public interface IStringParameter
    {
        string GetValue();

        bool SetValue(string value);
    }
}
