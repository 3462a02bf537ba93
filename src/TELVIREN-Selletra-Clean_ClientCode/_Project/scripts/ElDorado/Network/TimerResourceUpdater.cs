using System;

/* 시간당 생산되는 자원(수정, 가스, 반물질)의 현재량 계산 */
public class TimerResourceUpdater
{
    private int value;          // 마지막 갱신 시각의 보유량
    private int max;            // 최대 보유량 (생산은 여기서 멈춤)
    private int lastUpdate;     // 마지막 갱신 시각 (클라이언트 Unix time)
    private int incHour;        // 시간당 생산량
    private int current;

    public void Init(int _value, int _max, int _lastUpdate, int _incHour)
    {
        value = _value;
        max = _max;
        lastUpdate = _lastUpdate;
        incHour = _incHour;
        Update();
    }

    public void Update()
    {
        long elapsed = Math.Max(0, GameUtils.GetCurrentTimestamp() - lastUpdate);
        if (value >= max || incHour <= 0)
            current = value;    // 구매 등으로 최대치를 넘은 양은 그대로 둔다
        else
            current = (int)Math.Min(max, value + incHour * elapsed / 3600);
    }

    public int GetCurrentValue()
    {
        Update();
        return current;
    }

    /* amount만큼 모이기까지 남은 초 (이미 있으면 0, 생산으로 모을 수 없으면 int.MaxValue) */
    public int GetSatisfyTime(int amount)
    {
        if (GetCurrentValue() >= amount)
            return 0;
        if (amount > max || incHour <= 0)
            return int.MaxValue;
        long reach = lastUpdate + ((long)(amount - value) * 3600 + incHour - 1) / incHour;
        return (int)Math.Max(1, reach - GameUtils.GetCurrentTimestamp());
    }
}
