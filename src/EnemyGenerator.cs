/*
 * Abstract spawner clock. Update adds the frame time to timePassed and calls updateGenerateEnemy
 * only while generating, not finished and not quitting. onInit resets the clock to zero and
 * stopped, so spawning waits for setIsGenerating(true).
 */
using UnityEngine;
public abstract class EnemyGenerator : StageComponent
{
    public delegate void OnPauseAfterSet(EnemyGenerator sender);
    public static OnPauseAfterSet onPauseAfterSet;

    private bool isGenerating;
    private float _timePassed;

    protected EnemyGenerator()
    {
    }

    public override void onInit()
    {
        reset();
    }

    public void setIsGenerating(bool value)
    {
        isGenerating = value;
    }

    public float timePassed
    {
        get { return _timePassed; }
    }

    virtual public void reset()
    {
        _timePassed = 0;
        isGenerating = false;
    }

    abstract protected void updateGenerateEnemy(float deltaTime);
    abstract public int getCurrentWaveIndex();
    abstract public bool isFinished();

    override protected void Update()
    {
        if (isQuitting)
        { 
            return; 
        }

        // Once isFinished is true the clock stops advancing.
        if (isFinished())
        {
            return;
        }

        if (isGenerating)
        {
            _timePassed += Time.deltaTime;

            updateGenerateEnemy(Time.deltaTime);
        }
    }
}
