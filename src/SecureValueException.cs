/*
 * Exception type that adds no members to Exception.
 */
using System;

public class SecureValueException : Exception {
}
