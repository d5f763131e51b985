/*
 * Changes Windows Firewall settings through COM objects created by ProgID. It can open or close a
 * global port in the current profile, put this executable on the authorized application list, or
 * add a named allow rule through the newer policy interface. Each method creates its own manager
 * object and works independently. The two port methods let COM errors propagate, while the two
 * whitelist and rule methods swallow them.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace ObjServer.code.utils
{
    class OperateFirewall
    {
        /// <summary>
        /// 使用防火墙接口，添加Windows防火墙端口的策略
        /// </summary>
        public static void AllowPortsUseFirewall(string name, int port, string protocol, NetFwTypeLib.NET_FW_SCOPE_ scope, string remoteAddresses)
        {
            NetFwTypeLib.INetFwMgr fwMgr = (NetFwTypeLib.INetFwMgr)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwMgr"));
            NetFwTypeLib.NET_FW_IP_PROTOCOL_ ipProto = NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP;
            // Any protocol text other than "TCP", in any letter case, is treated as UDP.
            if (protocol.ToUpper() == "TCP")
            {
                ipProto = NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP;
            }
            // If the same port and protocol are already open, the method returns without changing
            // the name or scope of the existing entry.
            foreach (NetFwTypeLib.INetFwOpenPort openPort in fwMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts)
            {
                if ((openPort.Protocol == ipProto) && (openPort.Port == port))
                {
                    return;
                }
            }
            NetFwTypeLib.INetFwOpenPort portToAdd = (NetFwTypeLib.INetFwOpenPort)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwOpenPort"));
            portToAdd.Name = name;
            portToAdd.Port = port;
            portToAdd.Protocol = ipProto;
            portToAdd.Scope = scope;
            if (portToAdd.Scope == NetFwTypeLib.NET_FW_SCOPE_.NET_FW_SCOPE_CUSTOM)
            {
                portToAdd.RemoteAddresses = remoteAddresses.Replace(" ", "");
            }
            // The new entry is enabled and added to the current profile only, so other firewall
            // profiles are left unchanged.
            portToAdd.Enabled = true;
            fwMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts.Add(portToAdd);
        }

        /// <summary>  
        /// 删除端口  
        /// </summary>  
        public static void DeletePortsUseFirewall(int port, string protocol)
        {
            NetFwTypeLib.INetFwMgr fwMgr = (NetFwTypeLib.INetFwMgr)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwMgr"));
            if (protocol.ToUpper() == "TCP")
            {
                fwMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts.Remove(port, NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_TCP);
            }
            else
            {
                fwMgr.LocalPolicy.CurrentProfile.GloballyOpenPorts.Remove(port, NetFwTypeLib.NET_FW_IP_PROTOCOL_.NET_FW_IP_PROTOCOL_UDP);
            }
        }
        /// <summary>
        /// 把程序加入到防火墙的白名单中
        /// </summary>
        public static void addAppInFirewallWhitelist(string name)
        {
            // Falls back to the executing assembly's name when no display name is given. The entry
            // itself is keyed by the executable path.
            if (string.IsNullOrEmpty(name)) name = Assembly.GetExecutingAssembly().GetName().Name;
            NetFwTypeLib.INetFwMgr fwMgr = null;
            NetFwTypeLib.INetFwAuthorizedApplication auth = null;
            try
            {
                fwMgr = (NetFwTypeLib.INetFwMgr)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwMgr"));
                auth = (NetFwTypeLib.INetFwAuthorizedApplication)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication"));
                auth.Name = name;
                auth.ProcessImageFileName = Application.ExecutablePath;
                auth.Enabled = true;

                //如果 防火墙白名单已经存在该应用，则将它移除，在加入
                if (!(null == fwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications))
                {
                    // Removing by the executable path before adding replaces any earlier entry for
                    // this program. Repeated calls leave one entry carrying the latest name, and
                    // any failure is ignored without telling the caller.
                    fwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications.Remove(auth.ProcessImageFileName);
                }

                fwMgr.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(auth);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// 修改防火墙设置
        /// </summary>
        public static void reviseFireWall(string name, NetFwTypeLib.NET_FW_RULE_DIRECTION_ nfrd, NetFwTypeLib.NET_FW_IP_PROTOCOL_ nfip, string port)
        {
            // The default rule name is the assembly name followed by "Port".
            if (string.IsNullOrEmpty(name)) name = Assembly.GetExecutingAssembly().GetName().Name + "Port";
            NetFwTypeLib.INetFwPolicy2 wallFwPolicy2 = (NetFwTypeLib.INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
            NetFwTypeLib.INetFwRule firewallRule = (NetFwTypeLib.INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwRule"));
            firewallRule.Name = name;
            firewallRule.Description = "my first fwRule";
            firewallRule.Direction = nfrd;
            // The protocol is set before LocalPorts because the firewall rejects a port list on a
            // rule whose protocol is not TCP or UDP.
            firewallRule.Protocol = (int)nfip;
            firewallRule.Action = NetFwTypeLib.NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
            firewallRule.Enabled = true;
            // port is passed to the rule as text, unchanged.
            firewallRule.LocalPorts = port;
            try
            {
                // Any rule with the same name is removed first, so calling again replaces the rule
                // rather than duplicating it. Errors are swallowed, including those from Remove,
                // and a failing Remove also skips the Add.
                wallFwPolicy2.Rules.Remove(name);
                wallFwPolicy2.Rules.Add(firewallRule);
            }
            catch (Exception)
            {

            }

        }

    }
}
