/*
 * 替身：代替 Windows 防火墙的 COM 互操作库 NetFwTypeLib（Mono 下没有 COM，任何注册表也不提供它）。
 * 只含 src/utils/OperateFirewall.cs 用到的接口、枚举和成员；这里没有任何实现，COM 对象在 Mono 下无法创建。
 */
using System.Collections;

namespace NetFwTypeLib
{
    /*协议号*/
    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17
    }

    /*端口的作用范围*/
    public enum NET_FW_SCOPE_
    {
        NET_FW_SCOPE_LOCAL_SUBNET = 1,
        NET_FW_SCOPE_CUSTOM = 2
    }

    /*规则方向*/
    public enum NET_FW_RULE_DIRECTION_
    {
    }

    /*规则动作*/
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_ALLOW = 1
    }

    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    public interface INetFwProfile
    {
        INetFwOpenPorts GloballyOpenPorts { get; }
        INetFwAuthorizedApplications AuthorizedApplications { get; }
    }

    public interface INetFwOpenPorts : IEnumerable
    {
        void Add(INetFwOpenPort port);
        void Remove(int portNumber, NET_FW_IP_PROTOCOL_ ipProtocol);
    }

    public interface INetFwOpenPort
    {
        string Name { get; set; }
        int Port { get; set; }
        NET_FW_IP_PROTOCOL_ Protocol { get; set; }
        NET_FW_SCOPE_ Scope { get; set; }
        string RemoteAddresses { get; set; }
        bool Enabled { get; set; }
    }

    public interface INetFwAuthorizedApplications
    {
        void Add(INetFwAuthorizedApplication app);
        void Remove(string imageFileName);
    }

    public interface INetFwAuthorizedApplication
    {
        string Name { get; set; }
        string ProcessImageFileName { get; set; }
        bool Enabled { get; set; }
    }

    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }
    }

    public interface INetFwRules
    {
        void Add(INetFwRule rule);
        void Remove(string name);
    }

    public interface INetFwRule
    {
        string Name { get; set; }
        string Description { get; set; }
        /// <summary>
        /// NET_FW_RULE_DIRECTION_ has no members in this stub. The real enum defines
        /// NET_FW_RULE_DIR_IN = 1 and NET_FW_RULE_DIR_OUT = 2, so here a direction can only be set
        /// by casting a number.
        /// </summary>
        NET_FW_RULE_DIRECTION_ Direction { get; set; }
        int Protocol { get; set; }
        NET_FW_ACTION_ Action { get; set; }
        bool Enabled { get; set; }
        string LocalPorts { get; set; }
    }
}
