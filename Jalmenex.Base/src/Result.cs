/*
 * Result wrappers that carry either data or an error code with a message. The general form accepts
 * any struct code type such as an enum. The int form reassigns the error in its constructors so a
 * success holds code -1 and an empty message, and adds static helpers that turn one result into an
 * error result of another type with the same code and message.
 */
using System;
using System.Collections.Generic;

namespace Jalmenex.Base
{
    public class Result<T> : Result<T, int>
    {
        public Result(T data) : base(data)
        {
            IsError = false;
            // Replaces the base's success error, whose int code would default to 0, so successes
            // of this class report code -1.
            Error = new Error(-1, String.Empty);
            Data = data;
        }

        public Result(int errorCode, string message) : base(errorCode, message)
        {
            IsError = true;
            Error = new Error(errorCode, message);
            Data = default(T);
        }

        public Result(Error error) : base(error)
        {
            IsError = true;
            Error = error;
            Data = default(T);
        }

        public Result(bool isError, int errorCode, string message, T data) : base(isError, errorCode, message, data)
        {
            IsError = isError;
            Error = new Error(errorCode, message);
            Data = data;
        }

        public static Result<T> ConvertErrorResult(Result<bool> res)
        {
            // The new result is always an error, even from a success; e.g. a successful source
            // yields IsError true, code -1 and an empty message.
            return new Result<T>(res.ErrorCode, res.Message);
        }

        public static Result<bool> ConvertErrorResult(Result<T> res)
        {
            return new Result<bool>(res.ErrorCode, res.Message);
        }

        public static Result<TRes> ConvertErrorResult<TRes>(Result<T> res)
        {
            return new Result<TRes>(res.ErrorCode, res.Message);
        }

        public static Result<IEnumerable<T>> ConvertListErrorResult(Result<bool> res)
        {
            return new Result<IEnumerable<T>>(res.ErrorCode, res.Message);
        }

        public static Result<IEnumerable<T>> ConvertListErrorResult(Result<T> res)
        {
            return new Result<IEnumerable<T>>(res.ErrorCode, res.Message);
        }

        public static Result<TRes> ConvertListErrorResult<TRes>(Result<IEnumerable<T>> res)
        {
            return new Result<TRes>(res.ErrorCode, res.Message);
        }
    }

    public class Error<ErrorEnum>
    {
        public ErrorEnum Code { get; private set; }
        public String Message { get; private set; }

        public Error(ErrorEnum errorCode, string message)
        {
            Code = errorCode;
            this.Message = message;
        }
    }

    public class Error : Error<int>
    {
        public Error(int errorCode, string message) : base(errorCode, message)
        {
        }
    }

    public class Result<T, ErrorEnum> where ErrorEnum : struct, IConvertible
    {
        public bool IsError { get; protected set; }
        /// <summary>
        /// ErrorCode and Message read through Error, so they throw NullReferenceException if a null
        /// Error was passed in.
        /// </summary>
        public ErrorEnum ErrorCode => Error.Code;
        public string Message => Error.Message;
        public T Data { get; protected set; }
        public Error<ErrorEnum> Error { get; protected set; }

        public Result(T data)
        {
            IsError = false;
            // A success still gets an Error object with the default code and an empty message, so
            // ErrorCode and Message work on successes too.
            Error = new Error<ErrorEnum>(default(ErrorEnum), String.Empty);
            Data = data;
        }

        public Result(ErrorEnum errorCode, string message)
        {
            IsError = true;
            Error = new Error<ErrorEnum>(errorCode, message);
            Data = default(T);
        }

        public Result(Error<ErrorEnum> error)
        {
            IsError = true;
            Error = error;
            Data = default(T);
        }

        public Result(bool isError, ErrorEnum errorCode, string message, T data)
        {
            // IsError is taken as given, so a code and message are stored even when isError is
            // false.
            IsError = isError;
            Error = new Error<ErrorEnum>(errorCode, message);
            Data = data;
        }
    }
}
