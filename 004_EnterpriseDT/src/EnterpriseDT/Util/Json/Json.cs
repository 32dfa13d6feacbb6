using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace EnterpriseDT.Util.Json
{
	public class JsonRpcException : Exception
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonRpcException(string message) : base(message)
        {
        }
    }

	/// <summary>
	/// Convenient JSON-RPC base response.
	/// </summary>
	public abstract class JsonRpcResponse
	{
		/// <summary>
		/// Structure of the JSON-RPC response.
		/// </summary>
		protected JsonObject response;

		/// <summary>
		/// Initializes a new <see cref="JsonRpcResponse"/> instance.
		/// </summary>
		/// <param name="id">The request id.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected JsonRpcResponse(int id)
		{
			response = new JsonObject();
			response["id"] = id;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
			return JsonSerializer.SerializeObject(response);
        }
	}

	/// <summary>
	/// Convenient JSON-RPC result to be returned. 
	/// </summary>
	public class JsonRpcResult : JsonRpcResponse
	{
		/// <summary>
		/// Initializes a new <see cref="JsonRpcResult"/> instance.
		/// </summary>
		/// <param name="id">The request id.</param>
		/// <param name="value">The result object to be serialized in the JSON-RPC 'result' field.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public JsonRpcResult(int id, object value): base(id)
		{	
			response["result"] = value;
		}

		/// <summary>
		/// Initializes a new <see cref="JsonRpcResult"/> instance.
		/// </summary>
		/// <param name="value">The result object to be serialized in the JSON-RPC 'result' field.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonRpcResult(object value): this(0, value)
        {
        }

		/// <summary>
		/// Initializes a new <see cref="JsonRpcResult"/> instance.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonRpcResult(): this(0, null)
        {
        }
	}

	/// <summary>
	/// JSON-RPC error to be returned: {"id": 0, "error": {"code": ..., "message": ..., "data": ...}}.
	/// </summary>
	public class JsonRpcError : JsonRpcResponse
	{
		/// <summary>
		/// The code of an error that an exception of the server caused.
		/// </summary>
		public const int ServerErrorCode = -32000;

		public JsonRpcError(int code, string message, JsonObject data) : base(0)
		{
			JsonObject error = new JsonObject();
			error["code"] = code;
			error["message"] = message;
			if (data != null)
				error["data"] = data;
			response["error"] = error;
		}

		public JsonRpcError(int code, string message) : this(code, message, null)
		{
		}

		public JsonRpcError(Exception e) : this(ServerErrorCode, e.Message, null)
		{
		}
	}

	/// <summary>
	/// Represents the json array.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[GeneratedCode("simple-json", "1.0.0")]
	public class JsonArray : List<object>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="JsonArray"/> class.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonArray()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="JsonArray"/> class.
		/// </summary>
		/// <param name="capacity">The capacity of the json array.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonArray(int capacity) : base(capacity) 
		{ 
		}

		/// <summary>
		/// The json representation of the array.
		/// </summary>
		/// <returns>The json representation of the array.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
		{
			return JsonSerializer.SerializeObject(this) ?? string.Empty;
		}
	}
}
