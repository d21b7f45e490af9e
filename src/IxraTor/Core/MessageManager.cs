/*
 * A publish-subscribe hub with one MessageChannel for each message enum type T. Channels map each
 * message value to its handlers, which run in registration order when the message is dispatched.
 * Handlers are tied to an owner object through the delegate target. If that target is not a Unity
 * object, the owner is read from an instance field whose name contains "__this". RemoveAbout uses
 * the owner to drop all of an object's handlers in every channel. Dispatch also prunes handlers
 * whose owner is a destroyed Unity object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace IxraTor.Core
{
    /// <summary>
    /// 消息管理：每个消息枚举一个频道
    /// </summary>
    public class MessageManager : IxraTor.Utilities.Singleton<MessageManager>
    {
        private readonly Dictionary<Type, IMessageChannel> _channels = new Dictionary<Type, IMessageChannel>();

        /// <summary>
        /// 取该消息枚举的频道，没有则创建
        /// </summary>
        public MessageChannel<T> Get<T>(bool create = true)
        {
            // Channels are created on first request and kept, so every call for the same T returns
            // the same instance; the cast holds because the key is typeof(T).
            if (!_channels.TryGetValue(typeof(T), out IMessageChannel channel))
            {
                channel = new MessageChannel<T>();
                _channels[typeof(T)] = channel;
            }
            return (MessageChannel<T>)channel;
        }

        /// <summary>
        /// 去掉某对象在所有频道注册的处理函数
        /// </summary>
        public void RemoveAbout(object owner)
        {
            foreach (IMessageChannel channel in _channels.Values)
            {
                channel.RemoveAbout(owner);
            }
        }
    }

    public interface IMessageChannel
    {
        void RemoveAbout(object owner);
    }

    public class MessageChannel<T> : IMessageChannel
    {
        /// <summary>
        /// Handlers for each message value, kept in registration order.
        /// </summary>
        private readonly Dictionary<T, List<EventHandler<EventArgs>>> _handlers = new Dictionary<T, List<EventHandler<EventArgs>>>();

        public void RegisterHandler(T message, EventHandler<EventArgs> handler)
        {
            if (!_handlers.TryGetValue(message, out List<EventHandler<EventArgs>> list))
            {
                list = new List<EventHandler<EventArgs>>();
                _handlers[message] = list;
            }
            // No duplicate check: a handler registered twice runs twice per dispatch.
            list.Add(handler);
        }

        /// <summary>
        /// 发送消息；处理函数立即执行
        /// </summary>
        public void DispatchMessage(T message, object sender = null, EventArgs args = null, bool immediately = true)
        {
            if (_handlers.TryGetValue(message, out List<EventHandler<EventArgs>> list))
            {
                // Iterating a copy lets handlers register or remove handlers during dispatch, and
                // lets pruning edit the live list.
                foreach (EventHandler<EventArgs> handler in list.ToArray())
                {
                    if (OfDestroyed(handler))
                    {
                        list.Remove(handler);
                        continue;
                    }
                    // A null args becomes EventArgs.Empty, so handlers never receive null args.
                    handler(sender, args ?? EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 去掉属于该对象的处理函数（对象的方法，或引用了该对象的匿名函数）
        /// </summary>
        public void RemoveAbout(object owner)
        {
            foreach (List<EventHandler<EventArgs>> list in _handlers.Values)
            {
                list.RemoveAll(h => BelongsTo(h, owner));
            }
        }

        /// <summary>
        /// 处理函数属于已销毁的物体（关闭的界面、卸载的场景留下的），不再执行
        /// </summary>
        private static bool OfDestroyed(Delegate handler)
        {
            object owner = handler.Target;
            if (owner != null && !(owner is UnityEngine.Object))
            {
                // For a handler whose target is not a Unity object, the owner is taken from the
                // target's first instance field with "__this" in its name; no such field gives
                // null.
                owner = owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.Name.Contains("__this")).Select(f => f.GetValue(owner)).FirstOrDefault();
            }
            // A destroyed Unity object compares equal to null through Unity's overloaded equality,
            // so only handlers of destroyed Unity owners are pruned.
            return owner is UnityEngine.Object unityObject && unityObject == null;
        }

        private static bool BelongsTo(Delegate handler, object owner)
        {
            object target = handler.Target;
            if (target == null)
            {
                // Static-method handlers have no target and are never removed by owner.
                return false;
            }
            if (ReferenceEquals(target, owner))
            {
                return true;
            }
            // Also matches a target that holds the owner in a "__this" field.
            return target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Any(f => f.Name.Contains("__this") && ReferenceEquals(f.GetValue(target), owner));
        }
    }
}
