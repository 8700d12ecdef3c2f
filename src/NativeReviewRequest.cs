/*
 * Exposes RequestReview as a static entry point; its body is empty, so calls do nothing.
 */
using UnityEngine;

public class NativeReviewRequest
{
    public static void RequestReview()
    {
    }
}
