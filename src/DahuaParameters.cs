/*
 * Adapters from the SDK's parameter nodes to the SmartCamera parameter interfaces, one class per
 * node kind. Each stores the node passed to its constructor and forwards every read and write to
 * it, so values reflect the device at call time rather than a cached copy. ToString reports the
 * node's current value, read afresh each time. DahuaCamera's typed properties create new integer,
 * float, enum and boolean adapters on every access.
 */
using System.Collections.Generic;
using ThridLibray;

namespace SmartCamera
{
    /// <summary>
    /// 大华相机整形参数
    /// </summary>
    public class DahuaIntegerParameter : IIntegerParameter
    {
        /// <summary>
        /// IIntegraParameter is the SDK's integer node type that this adapter forwards to.
        /// </summary>
        private IIntegraParameter para;

        /// <summary>
        /// 相机参数最大值
        /// </summary>
        public long Max
        {
            get { return para.GetMaximum(); }
        }

        public long Min
        {
            get { return para.GetMinimum(); }
        }


        /// <summary>
        /// 获取当前值
        /// </summary>
        public long GetValue()
        {
            return para.GetValue();
        }


        /// <summary>
        /// 设置参数
        /// </summary>
        public bool SetValue(long value)
        {
            return para.SetValue(value);
        }

        /// <summary>
        /// 增量
        /// </summary>
        public long Increment
        {
            // Fixed at 1 rather than read from the node.
            get { return 1; }
        }
        public DahuaIntegerParameter(IIntegraParameter p)
        {
            para = p;
        }

        /// <summary>
        /// Formats with the current culture, so 5000 becomes "5000".
        /// </summary>
        public override string ToString()
        {
            return para.GetValue().ToString();
        }


    }

    /// <summary>
    /// 大华相机浮点参数
    /// </summary>
    public class DahuaFloatParameter : IFloatParameter
    {
        private ThridLibray.IFloatParameter para;

        /// <summary>
        /// 相机参数最大值
        /// </summary>
        public double Max
        {
            get { return para.GetMaximum(); }
        }

        /// <summary>
        /// 增量
        /// </summary>
        public double Increment
        {
            // Fixed at 0.1 rather than read from the node.
            get { return 0.1; }
        }
        /// <summary>
        /// 相机参数最小值
        /// </summary>
        public double Min
        {
            get { return para.GetMinimum(); }
        }


        /// <summary>
        /// 获取当前值
        /// </summary>
        public double GetValue()
        {
            return para.GetValue();
        }


        /// <summary>
        /// 设置参数
        /// </summary>
        public bool SetValue(double value)
        {
            return para.SetValue(value);
        }

        public DahuaFloatParameter(ThridLibray.IFloatParameter p)
        {
            para = p;
        }

        public override string ToString()
        {
            // Formats with the current culture, so 1.5 becomes "1,5" under a culture that uses a
            // comma as the decimal separator.
            return para.GetValue().ToString();
        }
    }


    /// <summary>
    /// 大华相机字符串参数
    /// </summary>
    public class DahuaStringParameter : IStringParameter
    {
        private ThridLibray.IStringParameter para;
        public string GetValue() {
            return  para.GetValue();
        }

        /// <summary>
        /// 设置参数
        /// </summary>
        public bool SetValue(string value)
        {
            return para.SetValue(value);
        }



        public DahuaStringParameter(ThridLibray.IStringParameter p)
        {
            para = p;
        }

        public override string ToString()
        {
            // Returns the node's text as is, with no conversion.
            return para.GetValue();
        }
        
    }


    /// <summary>
    /// 大华相机Bool参数
    /// </summary>
    public class DahuaBooleanParameter : IBooleanParameter
    {
        private ThridLibray.IBooleanParameter para;

        /// <summary>
        /// 获取当前值
        /// </summary>
        public bool GetValue()
        {
            return para.GetValue();
        }


        /// <summary>
        /// 设置参数
        /// </summary>
        public bool SetValue(bool value)
        {
            return para.SetValue(value);
        }
        public DahuaBooleanParameter(ThridLibray.IBooleanParameter p)
        {
            para = p;
        }

        public override string ToString()
        {
            return para.GetValue().ToString();
        }

    }


    /// <summary>
    /// 枚举类
    /// </summary>
    public class DahuaEnumParameter : IEnumParameter
    {
        private ThridLibray.IEnumParameter para;

        /// <summary>
        /// 获取相机所有属性值
        /// </summary>
        public IEnumerable<string> AllValues
        {
            // Lists the entry names the node reports, the same kind of text that SetValue takes.
            get { return para.GetAllValues(); }
        }


        /// <summary>
        /// 设置参数
        /// </summary>
        public bool SetValue(string value)
        {
            return para.SetValue(value);
        }


        /// <summary>
        /// 获取当前值
        /// </summary>
        public string GetValue()
        {
            return para.GetValue();
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        public DahuaEnumParameter(ThridLibray.IEnumParameter p)
        {
            para = p;
        }

        public override string ToString()
        {
            return para.GetValue();
        }

    }

    /// <summary>
    /// 命令类
    /// </summary>
    public class DahuaCommandParameter : ICommandParameter
    {
        private ThridLibray.ICommandParameter para;
        /// <summary>
        /// 执行命令
        /// </summary>
        public void Execute()
        {
            // A call made while an earlier execution is still running is dropped silently, with no
            // error and no queuing.
            if (!para.IsExecuteing())
                     para.Execute();
        }

        public DahuaCommandParameter(ThridLibray.ICommandParameter p)
        {
            para = p;
        }

    }
}
