/*
 * Keeps a newest-first linked list capped at maxSize: Push adds at the front and evicts the oldest
 * item from the back once the cap is exceeded.
 */
using System.Collections.Generic;

public class LimitedSizeStack<T> : LinkedList<T> 
{
    private readonly int _maxSize;

    public LimitedSizeStack(int maxSize) 
    {
        _maxSize = maxSize;
    }

    public void Push(T item) 
    {
        this.AddFirst(item);

        if (Count > _maxSize) 
        {
            this.RemoveLast();
        }
    }

    public T Pop() 
    {
        T item = First.Value;
        this.RemoveFirst();
        return item;
    }
}
