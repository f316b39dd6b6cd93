/*
 * Adapts Pylon parameter nodes to the program's own parameter interfaces, one class per node kind,
 * each holding a Pylon node and forwarding calls to it. Constructors cast with `as`, so a node of
 * another kind leaves the field null and the first access throws NullReferenceException. Setters
 * use TrySetValue and report a refused value as false instead of throwing. Getters and ToString
 * read the live camera value on every call.
 */
using Basler.Pylon;
using System.Collections.Generic;

namespace SmartCamera
{
    public class BaslerIntegerParameter : IIntegerParameter
    {
        private Basler.Pylon.IIntegerParameter para;

        /// <summary>
        /// The parameter must be an integer node. Any other kind leaves para null.
        /// </summary>
        public BaslerIntegerParameter(IParameter parameter)
        {
            para = parameter as Basler.Pylon.IIntegerParameter;
        }

        public long Max
        {
            get
            {
                return para.GetMaximum();
            }
        }

        public long Min
        {
            get
            {
                return para.GetMinimum();
            }
        }

        public long GetValue()
        {
            return para.GetValue();
        }

        /// <summary>
        /// Returns false when the node refuses the value, for example because it is out of range or
        /// the node is not writable.
        /// </summary>
        public bool SetValue(long value)
        {
            return para.TrySetValue(value);
        }

        public long Increment
        {
            get
            {
                // A zero increment is reported as 1, so callers stepping by Increment always move.
                // Otherwise the node's own step is returned, e.g. 4 stays 4.
                return (para.GetIncrement() == 0) ? 1 : para.GetIncrement();
            }
        }

        public override string ToString()
        {
            return para.GetValue().ToString();
        }
    }

    public class BaslerFloatParameter : IFloatParameter
    {
        private Basler.Pylon.IFloatParameter para;

        public BaslerFloatParameter(IParameter parameter)
        {
            para = parameter as Basler.Pylon.IFloatParameter;
        }

        public double Max
        {
            get
            {
                return para.GetMaximum();
            }
        }

        public double Min
        {
            get
            {
                return para.GetMinimum();
            }
        }

        public double Increment
        {
            get
            {
                // GetIncrement is also compared with null because a float node may have no
                // increment. Both null and 0 give a step of 1.0.
                return (para.GetIncrement() == null || para.GetIncrement() == 0) ? 1 : (double)para.GetIncrement();
            }
        }

        public double GetValue()
        {
            return para.GetValue();
        }

        public bool SetValue(double value)
        {
            // Returns false instead of throwing when the camera rejects the value.
            return para.TrySetValue(value);
        }

        public override string ToString()
        {
            return para.GetValue().ToString();
        }

    }

    public class BaslerBooleanParameter : IBooleanParameter
    {
        private Basler.Pylon.IBooleanParameter para;
        public BaslerBooleanParameter(IParameter parameter)
        {
            para = parameter as Basler.Pylon.IBooleanParameter;
        }

        public bool GetValue()
        {
            return para.GetValue();
        }

        public bool SetValue(bool value)
        {
            return para.TrySetValue(value);
        }

        public override string ToString()
        {
            return para.GetValue().ToString();
        }
    }

    public class BaslerStringParameter : IStringParameter
    {
        private Basler.Pylon.IStringParameter para;
        public BaslerStringParameter(IParameter parameter)
        {
            para = parameter as Basler.Pylon.IStringParameter;
        }

        public override string ToString()
        {
            return para.GetValue().ToString();
        }

        public string GetValue()
        {
            return para.GetValue();
        }

        public bool SetValue(string value)
        {
            return para.TrySetValue(value);
        }
    }

    public class BaslerCommandParameter : ICommandParameter
    {
        private Basler.Pylon.ICommandParameter command;
        public BaslerCommandParameter(IParameter commandParameter)
        {
            command = commandParameter as Basler.Pylon.ICommandParameter;
        }

        public void Execute()
        {
            command.Execute();
        }
    }

    public class BaslerEnumParameter : IEnumParameter
    {
        private Basler.Pylon.IEnumParameter para;

        public BaslerEnumParameter(IParameter parameter)
        {
            para = parameter as Basler.Pylon.IEnumParameter;
        }

        public bool SetValue(string value)
        {
            return para.TrySetValue(value);
        }

        public string GetValue()
        {
            return para.GetValue();
        }

        /// <summary>
        /// Lists the entry names from GetAllValues; SetValue expects one of these names.
        /// </summary>
        public IEnumerable<string> AllValues
        {
            get { return para.GetAllValues(); }
        }
    }
}
