using System;

/* 일정 주기마다 1씩 충전되는 값(에너지)의 현재량 계산 */
public class TimerPeriodUpdater
{
    private int value;          // 받은 시점의 값
    private int max;            // 최대치 (충전은 여기서 멈춤)
    private int nextupTime;     // 다음 1 충전 시각 (클라이언트 Unix time)
    private int period;         // 충전 주기 (초)
    private int current;

    public void Init(int _value, int _max, int _nextupTime, int _period)
    {
        value = _value;
        max = _max;
        nextupTime = _nextupTime;
        period = _period;
        Update();
    }

    public void Update()
    {
        int now = GameUtils.GetCurrentTimestamp();
        if (value >= max || nextupTime <= 0 || period <= 0 || now < nextupTime)
            current = value;
        else
            current = (int)Math.Min(max, value + 1 + (long)(now - nextupTime) / period);
    }

    public int GetCurrentValue()
    {
        Update();
        return current;
    }

    /* amount만큼 충전되기까지 남은 초 (이미 있으면 0, 충전으로 모을 수 없으면 int.MaxValue) */
    public int GetSatisfyTime(int amount)
    {
        if (GetCurrentValue() >= amount)
            return 0;
        if (amount > max || nextupTime <= 0 || period <= 0)
            return int.MaxValue;
        long reach = nextupTime + (long)(amount - value - 1) * period;
        return (int)Math.Max(1, reach - GameUtils.GetCurrentTimestamp());
    }
}
