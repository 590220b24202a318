/*
 * Outcome of a shop operation: the parameterless constructor marks success, the other stores a
 * ShopException and marks failure, and IsValidate is a separate flag that defaults to false.
 */
using System;
using Boomlagoon.JSON;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace CalveVel.Model.Shop
{
    public class ShopResult
    {
        public ShopException Exception { get; private set; }
        public bool Success { get; private set; }

        private bool _isValidate;
        public bool IsValidate
        {
            get { return _isValidate; }
            set { _isValidate = value; }
        }

        public ShopResult(ShopException exception)
        {
            Exception = exception;
            Success = false;
        }

        public ShopResult()
        {
            Success = true;
        }
    }
}
