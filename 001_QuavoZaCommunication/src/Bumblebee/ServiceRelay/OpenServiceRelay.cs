/*
 * Turns a typed call on TService into a relayed byte message and back again. On the calling side,
 * CallService reads the method and argument values out of an expression and has RelayHelper
 * serialize, encrypt and compress them into a package tagged with ServiceId. It hands that package
 * to the caller's send function and decodes the reply as T. On the serving side, Respond unpacks
 * the same package shape, looks the method up by name on TService and invokes it on the held
 * instance. Both sides share one static encryption instance, so caller and responder must both use
 * this class.
 */
using QuavoZa.Communication.Bumblebee.Network;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace QuavoZa.Communication.Bumblebee.ServiceRelay
{
    /// <summary>
    /// This should only be used very internally. It will NOT verify an authentication token, and only encrypts
    /// using a fixed default key.
    /// It really is a fancy way to make byte array based remote procedure calls over the binary link.
    /// </summary>
    public class OpenServiceRelay<TService> : IRelayService
    {
        private static Encryption DefaultEncryption = new Encryption(EncryptionAlgorithmEnum.Rijndael_128, new Guid("00000000-0000-0000-0000-000000000000"));
        private TService _service;

        public OpenServiceRelay(int serviceId)
        {
            this.ServiceId = serviceId;
        }

        public OpenServiceRelay(int serviceId, TService serviceInstance)
        {
            this.ServiceId = serviceId;
            this._service = serviceInstance;
        }

        public int ServiceId
        {
            get;
            private set;
        }

        public T CallService<T>(Expression<Func<TService, T>> expression, Func<byte[], byte[]> getSendData)
        {
            // The cast only succeeds when the lambda body is a direct method call such as x =>
            // x.Foo(a); any other body throws InvalidCastException.
            var mce = (MethodCallExpression)expression.Body;
            var mi = mce.Method;
            // Each argument expression is compiled and run on its own, so captured locals and
            // constants become plain values; for x => x.Get(id), the current value of id is sent.
            var arguments = mce.Arguments.Select(x => {
                var convert = Expression.Convert(x, typeof(object));
                var lambda = Expression.Lambda<Func<object>>(convert);
                var func = lambda.Compile();
                return func();
            }).ToArray();

            var sendbuffer = RelayHelper.SerializeEncryptAndCompress(mi.Name, string.Empty, arguments, DefaultEncryption);
            var command = RelayHelper.GetPackage(ServiceId, string.Empty, sendbuffer);

            var response = getSendData(command);

            return RelayHelper.DecompressDecryptAndDeserialize<T>(response, 0, DefaultEncryption);
        }

        public IBinaryLinkResponse Respond(byte[] inbuffer)
        {
            int sid;
            string aid;
            int start, length;

            // Unpack reports where the payload sits inside inbuffer, and it is copied out so
            // GetCommandData can read it from offset 0.
            RelayHelper.Unpack(inbuffer, out sid, out aid, out start, out length);
            var indata = new byte[length];
            Buffer.BlockCopy(inbuffer, start, indata, 0, length);

            var data = RelayHelper.GetCommandData(indata, 0, DefaultEncryption);

            var method = FindServiceMethod(data.MethodName);
            if (method == null)
                throw new MissingMethodException(typeof(TService).FullName, data.MethodName);

            // Argument bytes are turned back into objects using the declared parameter types,
            // matched by position.
            var parameters = method.GetParameters().Select(x => x.ParameterType).ToArray();
            var arguments = RelayHelper.ResolveArgumentTypes(data.ArgumentData, parameters);

            var result = method.Invoke(_service, arguments);

            var outdata = RelayHelper.SerializeEncryptAndCompress(result, DefaultEncryption);
            var response = new BinaryLinkResponse { Data = outdata, ResponseType = BinaryLinkResponseType.Success};

            return response;
        }

        private static MethodInfo FindServiceMethod(string name)
        {
            var contract = typeof(TService);
            // Type.GetMethod does not search the base interfaces of an interface, so they are
            // checked in turn and the first match wins; an overloaded name throws
            // AmbiguousMatchException.
            var method = contract.GetMethod(name);
            if (method == null && contract.IsInterface)
                method = contract.GetInterfaces().Select(i => i.GetMethod(name)).FirstOrDefault(m => m != null);
            return method;
        }

        private enum BufferHeaderTypeEnum : byte
        {
            Exception = 1,
            Data = 2,
        }
    }
}
